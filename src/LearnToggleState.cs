/// <summary>
/// Which list the All/Fav toggle buttons show.
/// </summary>
public enum LearnToggleState
{
    All,
    Fav
}
