/*
 * Serializable row and column start indices, increments and last elements, spaced apart in the
 * Inspector.
 */
using UnityEngine;
[System.Serializable]
public class RowColumnData
{
    public int RowStartIndex;
    public int AddtoRow;
    [Space]
    public int columnStartIndex;
    public int AddtoColumn;
    [Space]
    public int rowLastElement;
    public int columnLastElement;
}
