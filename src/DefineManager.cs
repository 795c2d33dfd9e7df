/*
 * Keeps game settings and flags in Unity PlayerPrefs, using the name of each DefineType value as
 * the key. A single instance is created on first use through Instance, which then runs Init to
 * write default values for any missing keys. SetDefine and GetDefine pick string or int storage
 * with a switch, so a key has to be read the same way it was written. Each write or removal calls
 * PlayerPrefs.Save straight away.
 */
using UnityEngine;

using SimpleJSON;

public class DefineManager
{
    /// <summary>
    /// Creating an instance directly does not run Init, so the defaults are only written when the
    /// instance comes from Instance.
    /// </summary>
    public DefineManager() { }

    private static DefineManager _instance = null;

    /// <summary>
    /// Creates the instance lazily. Init runs only once per process, on the first call here.
    /// </summary>
    public static DefineManager Instance()
    {
        if (_instance == null)
        {
            _instance = new DefineManager();
            // Init calls Instance again. This does not recurse because _instance is already
            // assigned on the line above.
            _instance.Init();            
        }

        return _instance;
    }

    /// <summary>
    /// Adds each default only when its key is missing, so values the player has already saved are
    /// kept across launches.
    /// </summary>
    public void Init()
    {
        if (!Instance().IsDefine(DefineType.ALERT))
        {
            Instance().SetDefine(DefineType.ALERT, "on");
        }
        if (!Instance().IsDefine(DefineType.FREEPUSHGACHA))
        {
            Instance().SetDefine(DefineType.FREEPUSHGACHA, "on");
        }

        if (!Instance().IsDefine(DefineType.SOUND_BGM))
        {
            Instance().SetDefine(DefineType.SOUND_BGM, "on");
        }

        if (!Instance().IsDefine(DefineType.SOUND_SE))
        {
            Instance().SetDefine(DefineType.SOUND_SE, "on");
        }

        if (!Instance().IsDefine(DefineType.CURRENT_STAGE))
        {
            // Stage and continue defaults are passed as boxed ints because SetDefine casts them
            // with (int)data. A string here would throw InvalidCastException.
            Instance().SetDefine(DefineType.CURRENT_STAGE, 1);
        }

        if (!Instance().IsDefine(DefineType.COSTUMESHOP))
        {
            Instance().SetDefine(DefineType.COSTUMESHOP, 0);
        }

        if (!Instance().IsDefine(DefineType.SELECT_ITEM))
        {
            // Writes SELECT_ITEM as a JSON array holding seven "false" strings, stored as text
            // because SetDefine saves this key with SetString.
            JSONArray jItems = new JSONArray();
            for (int i = 0; i < 7; i++)
            {
                jItems.Add("false"); // 예비 
            }
            string jItemsStr = jItems.ToString();
            SetDefine(DefineType.SELECT_ITEM, jItemsStr);
        }       

        if (!Instance().IsDefine(DefineType.IS_CONTINUE))
        {
            Instance().SetDefine(DefineType.IS_CONTINUE, 0);
        }

        if (!Instance().IsDefine(DefineType.USER_COMMENT_TIME))
        {
            // The time is saved with DateTime.ToString, so its format follows the current culture
            // of the device that wrote it.
            Instance().SetDefine(DefineType.USER_COMMENT_TIME, System.DateTime.Now.ToString());
        }
        if (!Instance().IsDefine(DefineType.PVP_WIN_COMMENT_TIME))
        {
            Instance().SetDefine(DefineType.PVP_WIN_COMMENT_TIME, System.DateTime.Now.ToString());
        }

        if (!Instance().IsDefine(DefineType.UI_TUTORIAL))
        {
            Instance().SetDefine(DefineType.UI_TUTORIAL, "0");
        }
        // Deletes LAST_STAGE on every first Instance call, so a value from an earlier run never
        // reaches the new session.
        RemoveDefine(DefineType.LAST_STAGE);        
    }

    /// <summary>
    /// A key counts as defined if any value exists under its enum name, whether it was stored as a
    /// string or an int.
    /// </summary>
    public bool IsDefine(DefineType type)
    {
        return PlayerPrefs.HasKey(type.ToString());
    }

    /// <summary>
    /// For string keys, the data is passed through `as string`, so a non-string value is saved as
    /// null. For int keys, the data must be a boxed int. A type with no case stores nothing, but
    /// Save still runs.
    /// </summary>
    public void SetDefine(DefineType type, object data)
    {
        switch (type)
        {
            case DefineType.ALERT:
            case DefineType.SOUND_BGM:
            case DefineType.SOUND_SE:
            case DefineType.GUEST_ID:
            case DefineType.FREEPUSHGACHA:
                {
                    PlayerPrefs.SetString(type.ToString(), data as string);
                }
                break;
            case DefineType.AGREE_TERMS_SHEET:
            case DefineType.CURRENT_STAGE:
                {
                    PlayerPrefs.SetInt(type.ToString(), (int)data);
                }
                break;

            // 마지막 로그인 시간
            case DefineType.UI_TUTORIAL:
            case DefineType.NOW_LOGIN:
            case DefineType.USER_COMMENT_TIME:
            case DefineType.PVP_WIN_COMMENT_TIME:
            case DefineType.REVIEW:
            case DefineType.REVIEWDATE:
                {
                    PlayerPrefs.SetString(type.ToString(), data as string);
                }
                break;
            case DefineType.LAST_STAGE:
            case DefineType.IS_CONTINUE:
            case DefineType.TUTORIAL_ITEMCOMPLETE_KEY:
            case DefineType.STARTSTAGERANK:
            case DefineType.COSTUMESHOP:
            case DefineType.COSTUMESHOPPUSHCOUNT:
                {
                    PlayerPrefs.SetInt(type.ToString(), (int)data);
                }
                break;
            case DefineType.SELECT_ITEM:
                {
                    PlayerPrefs.SetString(type.ToString(), data as string);
                }
                break;
            case DefineType.PVP_REGION:
                {
                    PlayerPrefs.SetString(type.ToString(), data as string);
                }
                break;
            case DefineType.PVPATTENDREWARD:
            case DefineType.PVPPLAYREWARD:
            case DefineType.PVPUSEITEMREWARD:
            case DefineType.PVPINGAMETUTORIAL:
            case DefineType.PVPLOBBYTUTORIAL:
                {
                    PlayerPrefs.SetString(type.ToString(), data as string);
                }
                break;
            case DefineType.ORIGINPVPATTENDCOUNT:
            case DefineType.ORIGINPVPPLAYCOUNT:
            case DefineType.ORIGINPVPUSEITEMCOUNT:
            case DefineType.PVPFIRSTLOGIN:
            case DefineType.PVPCURRENTSEASONINDEX:
            case DefineType.PACKAGETODAYPOPUP:
                {
                    PlayerPrefs.SetInt(type.ToString(), (int)data);
                }
                break;
        }

        // Writes to disk after every call, including calls that stored nothing.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns a boxed value, so callers must cast it to the kind the key was saved as. Missing
    /// keys fall back to PlayerPrefs defaults ("" or 0) unless a case gives its own default.
    /// </summary>
    public object GetDefine(DefineType type)
    {
        switch (type)
        {
            case DefineType.ALERT:
            case DefineType.SOUND_BGM:
            case DefineType.SOUND_SE:
            case DefineType.GUEST_ID:
            case DefineType.FREEPUSHGACHA:
                {
                    return PlayerPrefs.GetString(type.ToString());
                }
            case DefineType.AGREE_TERMS_SHEET:
            case DefineType.CURRENT_STAGE:
            case DefineType.STARTSTAGERANK:
                {
                    return PlayerPrefs.GetInt(type.ToString());
                }
            case DefineType.UI_TUTORIAL:
            case DefineType.NOW_LOGIN:
            case DefineType.USER_COMMENT_TIME:
            case DefineType.PVP_WIN_COMMENT_TIME:
            case DefineType.REVIEW:
            case DefineType.REVIEWDATE:
                {
                    return PlayerPrefs.GetString(type.ToString());
                }
            case DefineType.LAST_STAGE:
            case DefineType.IS_CONTINUE:
            case DefineType.TUTORIAL_ITEMCOMPLETE_KEY:
            case DefineType.COSTUMESHOP:
                {
                    return PlayerPrefs.GetInt(type.ToString());
                }
            case DefineType.SELECT_ITEM:
                {
                    return PlayerPrefs.GetString(type.ToString());
                }
            case DefineType.PVP_REGION:
                {
                    return PlayerPrefs.GetString(type.ToString());
                }
            case DefineType.PVPATTENDREWARD:
            case DefineType.PVPPLAYREWARD:
            case DefineType.PVPUSEITEMREWARD:
                // These reward keys read as "EffectNo" until a value has been saved.
                return PlayerPrefs.GetString(type.ToString(), "EffectNo");

            case DefineType.ORIGINPVPATTENDCOUNT:
            case DefineType.ORIGINPVPPLAYCOUNT:
            case DefineType.ORIGINPVPUSEITEMCOUNT:
            case DefineType.PVPFIRSTLOGIN:
            case DefineType.COSTUMESHOPPUSHCOUNT:
            case DefineType.PVPCURRENTSEASONINDEX:
            case DefineType.PACKAGETODAYPOPUP:
                
                // Missing counter keys read as 0, for example COSTUMESHOPPUSHCOUNT before its
                // first write.
                return PlayerPrefs.GetInt(type.ToString(), 0);

            case DefineType.PVPINGAMETUTORIAL:
            case DefineType.PVPLOBBYTUTORIAL:
               
                return PlayerPrefs.GetString(type.ToString(), "PVPTUTORIAL_NO");
        }

        // A type with no case returns a boxed 0, even when a value is stored under its name.
        return 0;
    }

    /// <summary>
    /// Only deletes a key that exists, but always saves.
    /// </summary>
    public void RemoveDefine(DefineType type)
    {
        if (IsDefine(type))
        {
            PlayerPrefs.DeleteKey(type.ToString());
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clears every PlayerPrefs key, including ones not named by DefineType. Init does not run
    /// again afterwards, so the defaults stay missing until the next process start.
    /// </summary>
    public void RemoveAll()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

    } 
}
