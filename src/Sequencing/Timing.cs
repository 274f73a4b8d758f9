namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A built-in variable type of a sequence; a variable of it is created by its constructor.
	/// </summary>
	public class Timing
	{
	}
}
