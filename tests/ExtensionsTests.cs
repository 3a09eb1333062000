/*
 * Checks the plug-in's conversion helpers, one value per case.
 */
using System;
using Xunit;

namespace Velvirex.SyncSide.Tests
{
	public class ExtensionsTests
	{
		private enum Shade { Light, Dark }

		[Fact]
		public void ConversionsAnswerAsTheCoreExpects()
		{
			// Both GAWECA and weca map to genders, and single letters match in either case. U
			// becomes Unknown, and an unlisted code such as X comes back as given.
			Assert.Equal("Male", "GAWECA".ConvertSLSexToGender());
			Assert.Equal("Female", "weca".ConvertSLSexToGender());
			Assert.Equal("Female", "F".ConvertSLSexToGender());
			Assert.Equal("Male", "m".ConvertSLSexToGender());
			Assert.Equal("Unknown", "U".ConvertSLSexToGender());
			Assert.Equal("X", "X".ConvertSLSexToGender());

			Assert.Null(DBNull.Value.DbNullToNull());
			Assert.Equal("a", "a".DbNullToNull());
			Assert.Same(DBNull.Value, ((object)null).NullToDbNull());
			Assert.True(DBNull.Value.IsDbNull());
			Assert.False("a".IsDbNull());

			// Brackets and spaces alone count as empty, as does null.
			Assert.Equal("", " [] ".ToStringFromObject());
			Assert.Equal("", ((object)null).ToStringFromObject());
			Assert.Equal("7", 7.ToStringFromObject());

			Assert.Equal(5, ((int?)null).DefaultIfNull(5));
			Assert.Equal(3, ((int?)3).DefaultIfNull(5));
			Assert.Equal("Dark", Shade.Dark.EnumToString());
			// GetInnerException follows the chain to the innermost exception.
			Assert.Equal("root", new Exception("outer", new Exception("middle", new Exception("root"))).GetInnerException().Message);
		}
	}
}
