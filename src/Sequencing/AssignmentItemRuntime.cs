using System;

namespace Agilent.TMFramework.Sequencing
{
	#region class AssignmentItemRuntime

	/// <summary>
	/// Runtime equivalent of the <see cref="AssignExpressionItemDefinition"/> class.
	/// </summary>
    [Obsolete("This class is obsolete.  Use AssignExpressionItem-Runtime, -Definition, and -Editor instead.")]
    public class AssignmentItemRuntime
	{
	}

	#endregion
}
