/*
 * Holds the spreadsheet document name and, for each worksheet, a name and a numeric ID. The
 * loaders pass the name when listing a column or row and the ID when reading a single cell, so
 * both halves of a pair must refer to the same sheet.
 */
using UnityEngine;

/// <summary>
/// Contains only constants, which the config singletons read when they load.
/// </summary>
public class GameConfig{
    //константы для путей к конфигам и их последовательность (проверять битность всех идов по последнему!!!)
    public const string Doc_Name = "ZomBees Config";


    public const string Ranks_Worksheet_Name = "Ranks";
    public const int Ranks_Worksheet_ID = 624858298;

    public const string Characters_Worksheet_Name = "Characters";
    public const int Characters_Worksheet_ID = 1792389054;


    public const string Enemies_Worksheet_Name = "Enemies";
    public const int Enemies_Worksheet_ID = 1422652363;

    public const string Daily_Challenge_Worksheet_Name = "DailyChallenge";
    public const int Daily_Challenge_Worksheet_ID = 1827534771;

    public const int LEVELS_COUNT = 75;

    public const string Days_Worksheet_Name = "Days";
    public const int Days_Worksheet_ID = 58872652;

    
    public const string Waves_Worksheet_Name = "Waves";
    public const int Waves_Worksheet_ID = 89731864;


    public const string Drops_Worksheet_Name = "Drop";
    /// <summary>
    /// The drop loader lists each enemy's probability row by this name, not by the ID.
    /// </summary>
    public const int Drops_Worksheet_ID = 2048152745;

    public const string DropSettings_Worksheet_Name = "DropSettings";
    public const int DropSettings_Worksheet_ID = 1826328237;


    public const string Weapons_Worksheet_Name = "Weapons";
    public const int Weapons_Worksheet_ID = 245894046;

    public const string Bullets_Worksheet_Name = "Bullets";
    public const int Bullets_Worksheet_ID = 494587404;


    public const string Localization_Worksheet_Name = "Localization";
    public const int Localization_Worksheet_ID = 1517797768;


    public const string Scenes_Worksheet_Name = "Scenes";
    public const int Scenes_Worksheet_ID = 2108237143;


}
