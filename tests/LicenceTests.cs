/*
 * Without an initialized licence the host reports itself invalid and not the toolkit, and its
 * product info says so.
 */
using Agilent.TMFramework.Sequencing.Design;
using Xunit;

namespace Sequencing.Tests
{
	public class LicenceTests
	{
		[Fact]
		public void LicenceCheckRefusesAndSaysWhy()
		{
			Assert.False(SequenceHost.IsValid());
			Assert.False(SequenceHost.IsTMToolkit);
			Assert.Contains("not initialized", SequenceHost.ProductInfo);
		}
	}
}
