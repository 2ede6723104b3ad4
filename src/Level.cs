public enum LevelStateID
{
    InProgress,
    Complete,
}

//================================================
/// <summary> A level being played. The camp (home) is a level too. </summary>
public class Level
{
    public string ID;
    public LevelStateID State = LevelStateID.InProgress;

    public Level( string id )
    {
        ID = id;
    }

    public bool IsHomeLevel()
    {
        return ID == Game.k_homeLevelID;
    }
}
