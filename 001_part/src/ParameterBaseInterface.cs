
/// <summary>
/// Common base of the *Table classes that look up master rows through the ParameterM_* loaders.
/// It holds nothing itself; the tables are all static.
/// </summary>
public abstract class ParameterBaseInterface
{
}
