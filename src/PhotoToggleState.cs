/// <summary>
/// Which photos the gallery's All/Fav toggle buttons show.
/// </summary>
public enum PhotoToggleState
{
    All,
    Fav
}
