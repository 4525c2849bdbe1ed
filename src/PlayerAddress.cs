/*
 * Shows a shipping-address panel where the player enters a name, a phone number and an address,
 * and saves them into the shared PersonalInfo singleton. The panel is built from a prefab under
 * the UI canvas the first time Instance is read. Open then shows it, wires its controls once and
 * fills the fields from any stored values. Each field copies its text into a private string when
 * editing ends, and the confirm button writes those strings to PersonalInfo once the phone number
 * passes a length check.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerAddress : MonoBehaviour
{
    //收获地址页面
    private static PlayerAddress instance;
    /// <summary>
    /// Loads the prefab under the UI canvas, zeroes its offsets so it fills its anchor area, and
    /// adds this component; later reads return the same instance while it exists.
    /// </summary>
    public static PlayerAddress Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/PlayerAddress", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<PlayerAddress>();
            }
            return instance;
        }
    }
    InputField nameInput;
    string username = "";
    InputField shoujihaoInput;
    string phoneNum = "";
    InputField dizhiInput;
    string address = "";
    Button ConfirmBtn;
    Button closeBtn;
    /// <summary>
    /// Lets Find run only once, so a second Open does not register duplicate listeners on the
    /// fields and buttons.
    /// </summary>
    bool isFind = false;
    private void Find()
    {
        if (isFind)
        {
            return;
        }
        isFind = true;
        nameInput = transform.Find("Bg/ShouHuo/InputField").GetComponent<InputField>();     
        shoujihaoInput = transform.Find("Bg/ShouJi/InputField").GetComponent<InputField>(); 
        dizhiInput = transform.Find("Bg/DiZhi/InputField").GetComponent<InputField>();
        ConfirmBtn = transform.Find("Bg/ConfirmBtn").GetComponent<Button>();
        closeBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        nameInput.onEndEdit.AddListener(NameInputAddListener);
        shoujihaoInput.onEndEdit.AddListener(ShoujihaoInputAddListener);
        dizhiInput.onEndEdit.AddListener(DizhiInputAddListener);
        ConfirmBtn.onClick.AddListener(OnClick);
        closeBtn.onClick.AddListener(Close);
    }
    private void NameInputAddListener(string d)
    {
        username = d;
    }
    private void ShoujihaoInputAddListener(string d)
    {
        phoneNum = d;
    }
    private void DizhiInputAddListener(string d)
    {
        address = d;
    }
    private void OnClick()
    {
        // Only the length is checked: an entry of 10 or 12 characters shows an error tip and saves
        // nothing, while any 11 characters pass.
        if (phoneNum.Length != 11)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "手机号输入不正确", null, "");
            return;
        }
        HNSingleton<PersonalInfo>.Instance.PhoneNum = phoneNum;
        HNSingleton<PersonalInfo>.Instance.Address = address;
        HNSingleton<PersonalInfo>.Instance.RealName = username; 
        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "保存成功", null, "");
        BuriedPointCtl.SendTackEvent("draw_SaveAddress");
    }
    public void Open()
    {
        gameObject.SetActive(true);
        Find();
        // Stored values also go into the cached strings, so confirming without editing still saves
        // what is shown; empty stored values leave the field and string unchanged.
        if (!String.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.PhoneNum))
        {
            phoneNum = shoujihaoInput.text = HNSingleton<PersonalInfo>.Instance.PhoneNum;
        }
        if (!String.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.RealName))
        {
            username = nameInput.text = HNSingleton<PersonalInfo>.Instance.RealName;
        }
        if (!String.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Address))
        {
            address = dizhiInput.text = HNSingleton<PersonalInfo>.Instance.Address;
        }
    }
    private void Close()
    {
        gameObject.SetActive(false);
    }
}
