/// <summary>
/// Explicit values 0 to 2 keep the numbers stable if members are reordered.
/// </summary>
public enum LocalizationMode
{
  // Localization is off and the default string (if any) will be displayed.
  Off = 0,
  // Localization is on and its output will be shown on screen, including markup ([] - IMPORTANT_WORD, < Author's note is:>)
  Development = 1,
  // Localization is on and the player sees only the localized output text.
  On = 2
}
