/// <summary>
/// Holds an id, name, level and points for one entry.
/// </summary>
public class SwarmResult {

	public string Id;
	public string Name;
	public int Level;
	public int Points;

	public SwarmResult(string id, string name, int level, int points) {
		Id = id;
		Name = name;
		Level = level;
		Points = points;
	}
}
