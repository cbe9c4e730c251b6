/// <summary>
/// A level that can be written out in the level-file format.
/// </summary>
public interface LevelInfo {
	
	string GetAsString();
}
