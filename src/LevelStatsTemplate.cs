/// <summary>
/// Plain holder for one level's result: score, bees, kills, time and a locally-cached flag. Every
/// value except the id can be changed, and the id-only constructor leaves the rest at zero and
/// false.
/// </summary>
public class LevelStatsTemplate 
{
	private int _id;
	private int _score; 
	private int _bees; 
	private int _kills; 
	private int _time;
	private bool _cachedLocally;

	public LevelStatsTemplate(int id)
	{
		_id = id;
	}

	public LevelStatsTemplate(int id, int score, int bees, int kills, int time, bool cachedLocally)
	{
		_id = id;
		_score = score; 
		_bees = bees; 
		_kills = kills; 
		_time = time;
		_cachedLocally = cachedLocally;
	}

	public int Id {get {return _id;}}
	public int Score {get { return _score; } set { _score = value; }}
	public int Bees {get { return _bees; } set { _bees = value; }}
	public int Kills {get { return _kills; } set { _kills = value; }}
	public int Time {get { return _time; } set { _time = value; }}
	public bool CachedLocally {get { return _cachedLocally; } set { _cachedLocally = value; }}
}
