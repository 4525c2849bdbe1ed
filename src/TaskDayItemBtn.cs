/*
 * Drives one day tab of the task panel. Open sets its 1-based ID, labels it 第N天 and syncs its
 * markers. A click either shows how many login days unlock the tab or makes it TaskPanel's current
 * day and reloads the task list.
 */
using UnityEngine;
using UnityEngine.UI;
public class TaskDayItemBtn :MonoBehaviour
{
    /// <summary>
    /// 第几天登陆，id从1开始
    /// </summary>
    public int ID;
    bool isFind = false;
    Button dayBtn;


    private void Find()
    {
        if (isFind) return;
        isFind = true;
        dayBtn = transform.GetComponent<Button>();
        transform.Find("Text").GetComponent<Text>().text = string.Format("第{0}天", ID);
        dayBtn.onClick.AddListener(() =>
        {
             // The tab stays locked while the login day count is below ID, so ID 3 opens once
             // PlayerLoginDayCount reaches 3.
             if (HNSingleton<PersonalInfo>.Instance.taskData.PlayerLoginDayCount < ID)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoCloseCover, string.Format("累计登陆{0}天后开启", ID));
            }
             else
            {
                var lastBtn = TaskPanel.Instance.CurTaskDayItem;
                // CurTaskDayItem is swapped before both SetSelect calls, so the old tab hides its
                // marker and this one shows it.
                TaskPanel.Instance.CurTaskDayItem = this;
                lastBtn.SetSelect();
                SetSelect();
                TaskPanel.Instance.LoadTaskTra();
            }
        });
    }

    public void ShowRed(bool isShow)
    {
        transform.Find("Red").gameObject.SetActive(isShow);
    }

    public void SetSelect()
    {
        if (TaskPanel.Instance.CurTaskDayItem == this)
        {
            transform.Find("Select").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Select").gameObject.SetActive(false);
        }
    }

    public void Open(int index)
    {
        // index is 0-based. Open(0) gives ID 1, labelled "第1天".
        ID = index + 1;
        Find();
        // The prefab's Select and Red start hidden; SetSelect and ShowRed show them.
        SetSelect();
        ShowRed(false);
    }
}
