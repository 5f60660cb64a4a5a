/// <summary>
/// Three-way setting in which Default, at zero, differs from an explicit Yes or No.
/// </summary>
public enum UseUnifiedShaderEnum
{
	Default = 0,
	Yes,
	No,
}
