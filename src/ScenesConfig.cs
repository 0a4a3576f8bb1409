/*
 * A singleton that persists across scene loads and maps level names to scene file names read from
 * a Google spreadsheet. LoadScenesConfig fills the map only while it is empty, reading names down
 * column A from row 2 and, for each name, the column B cell of the same row. GetSceneName returns
 * an empty string for unknown names.
 */
using System.Collections.Generic;
using Google;

public class ScenesConfig : SA_Singleton<ScenesConfig>
{
	private Dictionary<string, string> _Scenes = new Dictionary<string, string>();
	void Awake()
	{
		DontDestroyOnLoad( this.gameObject );
	}

	/// <summary>
	///      <para>Retrieves sceneName</para>
	/// </summary>
	/// <param name="levelName">Level name.</param>
	public string GetSceneName(string levelName)
	{
		if (_Scenes.Count > 0 && _Scenes.ContainsKey(levelName))
			return _Scenes[levelName];
		return string.Empty;
	}
	
	public void LoadScenesConfig()
	{
		if (_Scenes.Count == 0)
		{
			GDCellRange scenesRange = new GDCellRange("A2", GDRanageDirection.Collumn);
			
			List<string> scenesNames = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, scenesRange, GameConfig.Scenes_Worksheet_Name);
				
			// The row counter starts at 2 to match the A2 start of the name range, so the third
			// name pairs with cell B4.
			int current_cell = 2;
			foreach(string scene_name in scenesNames)
			{
				string scene_file = GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("B" + current_cell.ToString()), GameConfig.Scenes_Worksheet_ID);
				// Dictionary.Add throws if the sheet lists the same level name twice.
				_Scenes.Add(scene_name, scene_file);
				
				current_cell++;
			}
		}			
	}
}
