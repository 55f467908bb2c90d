/// <summary>
/// Extra conditions passed along when a buff or debuff is applied.
/// </summary>
public class BuffDebuffExternalVariable
{
}
