/*
 * Checks that User.Copy returns a separate object, so later changes to the copy leave the original
 * alone.
 */
using BRATEVEL.BTD200.Common;
using Xunit;

namespace BRATEVEL.Tests
{
    public class UserTests
    {
        [Fact]
        public void CopyIsIndependentOfTheOriginal()
        {
            User original = new User() { ID = 7, UserName = "admin", PasswordHash = "hash" };
            User copy = original.Copy();
            // Every field of the copy is changed, so any field shared with the original would show
            // up in the assertions below.
            copy.ID = 8;
            copy.UserName = "guest";
            copy.PasswordHash = "other";

            Assert.Equal(7, original.ID);
            Assert.Equal("admin", original.UserName);
            Assert.Equal("hash", original.PasswordHash);
        }
    }
}
