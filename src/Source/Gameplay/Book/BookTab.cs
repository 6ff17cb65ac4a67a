/// <summary>
/// Three book sections, journal, map and quest, numbered 0 to 2.
/// </summary>
public enum BookTab {
    JOURNAL,
    MAP,
    QUEST
}
