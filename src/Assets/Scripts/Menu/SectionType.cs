/// <summary>
/// Its only member, tireTuningSection, is fixed at 4, not 0.
/// </summary>
public enum SectionType
{
	tireTuningSection = 4
}
