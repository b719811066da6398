/*
 * The messages the warning panel can show.
 */
public enum WarningTypes
{
    NoInternet,
    RestoredSuccess,
}
