/*
 * Plain serializable record of three strings, listed in PersonalInfo.curAdvertIdDatas.
 */
using Newtonsoft.Json;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AdvertIDData
{
    public string source_info;
    public string source_type;
    public string application_id;
}
