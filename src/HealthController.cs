using UnityEngine;

/// <summary>
/// Stamina: a round costs one; one comes back every HealthReplyTime seconds (real time) up to
/// HealthCeiling. The count lives in PersonalInfo.CurHealth; after a restart the countdown goes on
/// from LastQuitTime, the time of the last save.
/// </summary>
public class HealthController : MonoBehaviour
{
    public static HealthController Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        Recover();
    }

    /// <summary>
    /// Spends one stamina; with none left it says so and returns false.
    /// </summary>
    public bool UseHealth()
    {
        Recover();
        if (HNSingleton<PersonalInfo>.Instance.CurHealth <= 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "体力不足，请稍后再来");
            return false;
        }
        HNSingleton<PersonalInfo>.Instance.CurHealth--;
        return true;
    }

    private void Recover()
    {
        PersonalInfo info = HNSingleton<PersonalInfo>.Instance;
        int ceiling = GetConstant("HealthCeiling", 10);
        int interval = GetConstant("HealthReplyTime", 300);
        int now = TimeManager.GetNowTimeInt();
        if (info.CurHealth < ceiling)
        {
            if (info.lastHealthUpdate == 0)
            {
                info.lastHealthUpdate = info.LastQuitTime;
            }
            int count = (now - info.lastHealthUpdate) / interval;
            if (count > 0)
            {
                info.CurHealth = Mathf.Min(ceiling, info.CurHealth + count);
                info.lastHealthUpdate += count * interval;
                if (UIManager.Instance != null)
                {
                    UIManager.Instance.UpdateHealthTxt();
                }
            }
        }
        // While full, the next countdown starts from the moment stamina is spent.
        if (info.CurHealth >= ceiling)
        {
            info.lastHealthUpdate = now;
        }
        if (UIManager.Instance != null)
        {
            UIManager.Instance.UpdateHealthTimeTxt(info.CurHealth >= ceiling ? 0 : info.lastHealthUpdate + interval - now);
        }
    }

    /// <summary>
    /// Like UIManager.UpdateHealthTimeTxt, a constant missing from the config falls back to a default.
    /// </summary>
    private int GetConstant(string constant, int defaultValue)
    {
        SystemConstantData data = HNSingleton<PersonalInfo>.Instance.gameConfig?.SystemConstantList?.Find(d => d.constant == constant);
        return data != null ? data.value1 : defaultValue;
    }
}
