/*
 * Serializable payment result held by PersonalInfo: a message and an integer status.
 */
using Newtonsoft.Json;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class WXOrdinaryPaymentData
{
    public string message;
    public int payStatus;
}
