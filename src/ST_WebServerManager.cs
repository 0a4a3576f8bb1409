/*
 * CN_WebServer calls HandleResponce or HandlePackageError once for each finished request. A
 * GetCharactersTypes reply fans out into one GetPlayerData request per type, each answered and
 * merged on its own. Successful replies are merged into the PlayerData singleton before their
 * event is raised. Events start as empty delegates, so raising one with no listener does not
 * throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of its server: sends the loading packages and turns every reply or failure
/// into the events the game listens to.
/// </summary>
public class ST_WebServerManager : NonMonoSingleton<ST_WebServerManager>
{
    public static bool InternetConection;
    /// <summary>
    /// This is set only once a GetSaves reply has been merged; nothing here clears it again.
    /// </summary>
    public static bool PlayerSavesPlayable;

    #region Events
    /// <summary>
    /// It is raised once per GetPlayerData reply, so with several character types it fires several
    /// times; false comes from a failed types request or a failed stats request.
    /// </summary>
    public static event Action<bool> OnPlayerStatsLoaded = delegate { };
    public static event Action<bool> OnGameSavesLoaded = delegate { };
    public static event Action<bool, int> OnProgressSaved = delegate { };
    public static event Action<bool> OnPlayerStatsSaved = delegate { };
    public static event Action<ST_CampaignInfo> OnCampaignInfoLoaded = delegate { };
    /// <summary>
    /// It is raised for every successful reply after its own event, including ids that match no
    /// case; it is never raised for failures.
    /// </summary>
    public static event Action<string> PackageReceived = delegate { };
    #endregion

    public void GetCharactersTypes()
    {
        new WS_GetCharactersTypes().Send();
    }

    public static void LoadPlayerStats(int type)
    {
        new WS_GetPlayerData(type).Send();
    }

    public void LoadSaves()
    {
        new WS_GetSaves().Send();
    }

    public void HandleResponce(CN_BaseServerPackage pack)
    {
        // The player is read once up front; the character types and player stats cases merge into
        // this object.
        ZomBeesPlayer player = SA_Singleton<PlayerData>.Instance.Player;
        switch (pack.Id)
        {
            case WS_GetCharactersTypes.PackId:
                // For example, types [0, 2] merges both types and then sends two GetPlayerData
                // requests.
                int[] types = pack.GetDataField<int[]>("types");
                player.MergeTypes(types);
                foreach (int type in types)
                {
                    LoadPlayerStats(type);
                }
                break;
            case WS_GetPlayerData.PackId:
                // Fields missing from the reply come back as 0 through GetDataField's default
                // value.
                player.MergePlayerStats(pack.GetDataField<int>("type"), pack.GetDataField<int>("id"), pack.GetDataField<int>("level"),
                    pack.GetDataField<int>("bees"), pack.GetDataField<uint>("points"), pack.GetDataField<int>("last_level"));
                OnPlayerStatsLoaded(true);
                break;
            case WS_GetSaves.PackId:
                foreach (Dictionary<string, int> level in pack.GetDataField<List<Dictionary<string, int>>>("levels"))
                {
                    // Each level entry must carry all five keys, because the dictionary indexer
                    // throws KeyNotFoundException on a missing one.
                    SA_Singleton<PlayerData>.Instance.MergeProgress(level["level"], level["score"], level["bees"], level["kills"], level["time"]);
                }
                // The flag is set before the event, so listeners already see the saves as
                // playable.
                PlayerSavesPlayable = true;
                OnGameSavesLoaded(true);
                break;
            case WS_FinishLevel.PackId:
                // On success the level id comes from the reply; on failure it comes from the
                // package that was sent.
                OnProgressSaved(true, pack.GetDataField<int>("level"));
                break;
            case WS_SetPlayerData.PackId:
                OnPlayerStatsSaved(true);
                break;
            case WS_CharityCampaign.PackId:
                ST_CampaignInfo info = new ST_CampaignInfo();
                info.Full_text = pack.GetDataField<string>("full_text");
                info.Short_text = pack.GetDataField<string>("short_text");
                info.Image = pack.GetDataField<string>("image");
                info.Src = pack.GetDataField<string>("src");
                OnCampaignInfoLoaded(info);
                break;
            case WS_GetConfig.PackId:
                // The config is stored as raw text and is not parsed here.
                SA_Singleton<PlayerData>.Instance.LastReceivedConfig = pack.GetDataField<string>("config");
                break;
        }
        PackageReceived(pack.Id);
    }

    public void HandlePackageError(WS_RequestResult result)
    {
        // Failed CharityCampaign and GetConfig requests raise no event at all.
        switch (result.Package.Id)
        {
            case WS_GetCharactersTypes.PackId:
            case WS_GetPlayerData.PackId:
                OnPlayerStatsLoaded(false);
                break;
            case WS_GetSaves.PackId:
                OnGameSavesLoaded(false);
                break;
            case WS_FinishLevel.PackId:
                OnProgressSaved(false, ((WS_FinishLevel)result.Package).LevelId);
                break;
            case WS_SetPlayerData.PackId:
                OnPlayerStatsSaved(false);
                break;
        }
    }
}
