/*
 * Holds one car's data and upgrades. Each stat is a default value plus the upgrade count times a
 * step, and each upgrade costs its unit price times the current count. count indexes the car's
 * record in OG.db.Game.Character. UpdateValues pulls the upgrade counts and unlock state from that
 * record, and UnlockChar and UpgradeStat write back to it and save to disk.
 */
using UnityEngine;
[System.Serializable]
public class CCar
{

    public GameObject sprite;
    public string name;
    public int price;
    public Sprite spriteTexture;

    public AudioClip engineAudio;
    public int count;
    public bool unlocked;
    public float breakDefault_Value;
    public int breakUp_Count;
    public float breakUp_Magnitude;
    public int breakUp_Price;

    public float acceDefault_Value;
    public int acceUp_Count;
    public float acceUp_Magnitude;
    public int acceUp_Price;

    public float maxSpeedDefault_Value;
    public int maxSpdUp_Count;
    public float maxSpdUp_Magnitude;
    public int maxSpdUp_Price;

    public float handlingDefault_Value;
    public int handlingUp_Count;
    public float handlingUp_Magnitude;
    public int handlingUp_Price;

    public CCar()
    {

    }

    /// <summary>
    /// Only the brake, acceleration and handling counts and the unlock flag are read;
    /// maxSpdUp_Count keeps its serialized value.
    /// </summary>
    public void UpdateValues()
    {
        breakUp_Count = OG.db.Game.Character[count].UpgradeBreak;
        acceUp_Count = OG.db.Game.Character[count].UpgradeAcceleration;

        handlingUp_Count = OG.db.Game.Character[count].UpgradeHandling;

        unlocked = OG.db.Game.Character[count].Unlocked;

    }

    /// <summary>
    /// Example: a default of 1, a step of 0.2 and 3 upgrades give 1.6. The other two getters work
    /// the same way.
    /// </summary>
    public float GetHandling()
    {
        return handlingDefault_Value + (handlingUp_Count * handlingUp_Magnitude);
    }
    public float GetAcceleration()
    {
        return acceDefault_Value + (acceUp_Count * acceUp_Magnitude);
    }
    public float GetBreak()
    {
        return breakDefault_Value + (breakUp_Count * breakUp_Magnitude);
    }

    /// <summary>
    /// The price scales with the upgrades already bought: a unit price of 100 at count 2 costs 200,
    /// and the first upgrade (count 0) costs 0. The leading plus has no effect.
    /// </summary>
    public int GetHandlingPrice()
    {
        int value = +(handlingUp_Price * handlingUp_Count);
        Debug.Log("====== Character GetHandlingPrice " + value);
        return value;
    }
    public int GetAccelerationPrice()
    {
        int value = +(acceUp_Price * acceUp_Count);
        Debug.Log("====== Character GetAccelerationPrice " + value);
        return value;
    }
    public int GetBreakPrice()
    {
        int value = +(breakUp_Price * breakUp_Count);
        Debug.Log("====== Character GetBreakPrice " + value);
        return value;
    }

    /// <summary>
    /// Writes the unlock to the stored record, saves all models, then mirrors the flag locally.
    /// </summary>
    public void UnlockChar()
    {
        OG.db.Game.Character[count].Unlocked = true;
        Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
        unlocked = true;
    }

    /// <summary>
    /// Deducts the price at the current count before incrementing, so buying at count 2 with a unit
    /// price of 100 charges 200 and leaves the count at 3. SPEED upgrades acceleration. The amount
    /// is deducted whatever the balance; CanAffordUpgrade tests the same price against the balance.
    /// </summary>
    public void UpgradeStat(CAR_UPGRADE_TYPE type)
    {
        switch (type)
        {
            case CAR_UPGRADE_TYPE.BREAK:
                Debug.Log("===== Character CAR_UPGRADE_TYPE.BREAK  " + OG.db.Game.Currency);
                OG.db.Game.Currency -= GetBreakPrice();

                breakUp_Count++;
                Debug.Log("===== after Character CAR_UPGRADE_TYPE.BREAK  " + OG.db.Game.Currency);
                OG.db.Game.Character[count].UpgradeBreak = breakUp_Count;
                Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
                break;
            case CAR_UPGRADE_TYPE.SPEED:
                OG.db.Game.Currency -= GetAccelerationPrice();

                acceUp_Count++;
                OG.db.Game.Character[count].UpgradeAcceleration = acceUp_Count;
                Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
                break;
            case CAR_UPGRADE_TYPE.HANDLING:
                OG.db.Game.Currency -= GetHandlingPrice();

                handlingUp_Count++;

                OG.db.Game.Character[count].UpgradeHandling = handlingUp_Count;
                Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
                break;
        }

        Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
    }

    /// <summary>
    /// A balance exactly equal to the price counts as affordable. A type with no case here returns
    /// false.
    /// </summary>
    public bool CanAffordUpgrade(CAR_UPGRADE_TYPE type)
    {
        switch (type)
        {
            case CAR_UPGRADE_TYPE.BREAK:
                if (OG.db.Game.Currency - GetBreakPrice() >= 0)
                {
                    return true;
                }
                break;
            case CAR_UPGRADE_TYPE.HANDLING:
                if (OG.db.Game.Currency - GetHandlingPrice() >= 0)
                {
                    return true;
                }
                break;
            case CAR_UPGRADE_TYPE.SPEED:
                if (OG.db.Game.Currency - GetAccelerationPrice() >= 0)
                {
                    return true;
                }
                break;
        }
        return false;
    }
}
