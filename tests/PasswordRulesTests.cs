/*
 * Checks the password rules in UserManagement and the format validators by comparing the message
 * keys each call reports, read through the Messages helper imported from JobTest. Separate tests
 * cover the standard rules, the enhanced rules that also refuse the username, password changes
 * that report every failure at once, random enhanced passwords, and profile validation with the
 * format result filtered out. The tests share no state.
 */
using Encore.BL.Security;
using Encore.DataContainers.People;
using Encore.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;
using static Encore.BL.Security.Tests.JobTest;

namespace Encore.BL.Security.Tests
{
    public class PasswordRulesTests
    {
        [Fact]
        public void StandardRulesNeedAPasswordOfTheFormatConfirmed()
        {
            // An empty pair reports only pwdRqd, so the format and confirmation checks add nothing
            // once the password is missing.
            Assert.Equal(new[] { "pwdRqd" }, Messages(UserManagement.IsPasswordValid("", "", "bob", false)));
            // Seven letters fail the format that "abc123" meets in the lines below.
            Assert.Equal(new[] { "PasswordFormatInvalid" }, Messages(UserManagement.IsPasswordValid("abcdefg", "abcdefg", "bob", false)));
            // A null confirmation is reported as missing, not as a mismatch.
            Assert.Equal(new[] { "confirmPwdRqd" }, Messages(UserManagement.IsPasswordValid("abc123", null, "bob", false)));
            Assert.Equal(new[] { "confirmMustMatch" }, Messages(UserManagement.IsPasswordValid("abc123", "abc124", "bob", false)));
            // A matching pair in the standard format also passes the two-argument check.
            Assert.True(SecurityFacade_OLD.IsPasswordValid("abc123", "abc123").IsValid);
        }

        [Fact]
        public void EnhancedRulesNeedTheEnhancedFormatWithoutTheUsername()
        {
            // Under enhanced rules an empty password reports the format message, not pwdRqd.
            Assert.Equal(new[] { "EnhancedPasswordFormatInvalid" }, Messages(UserManagement.IsPasswordValid("", "", "bob", true)));
            Assert.Equal(new[] { "EnhancedPasswordFormatInvalid" }, Messages(UserManagement.IsPasswordValid("abcd1234", "abcd1234", "bob", true)));
            // The username check ignores case: "bob" is found as "Bob" inside "xBob#1xyz".
            Assert.Equal(new[] { "ExceptionPasswordContainsUserName" }, Messages(UserManagement.IsPasswordValid("xBob#1xyz", "xBob#1xyz", "bob", true)));
            Assert.Equal(new[] { "confirmMustMatch" }, Messages(UserManagement.IsPasswordValid("Good#1pass", "Good#1pas", "bob", true)));
            Assert.True(UserManagement.IsPasswordValid("Good#1pass", "Good#1pass", "bob", true).IsValid);
        }

        [Fact]
        public void PasswordChangeNeedsEveryFieldANewPasswordOfTheFormatAndAMatch()
        {
            // All four failures come back together: "" gives oldPwdRqd, the null new password
            // gives both newPwdRqd and the format message, and "abc123" does not match null.
            Assert.Equal(new[] { "oldPwdRqd", "newPwdRqd", "PasswordFormatInvalid", "confirmMustMatch" },
                Messages(UserManagement.IsPasswordChangeValid("", null, "abc123")));
            Assert.True(UserManagement.IsPasswordChangeValid("old123", "new123", "new123").IsValid);
        }

        [Fact]
        public void EnhancedRandomPasswordsAlwaysPassTheEnhancedFormat()
        {
            // Each call draws a new password, so 200 draws give the format guarantee many chances
            // to fail.
            for (int i = 0; i < 200; i++)
            {
                ValidationResults results = new ValidationResults();
                new EnhancedPasswordFormatValidator().Validate(UserManagement.CreateEnhancedRandomPassword(), results);
                Assert.True(results.IsValid);
            }
        }

        [Fact]
        public void ProfileNeedsNamesAndAPasswordFormatThatUpdatesWithoutPasswordDrop()
        {
            UserPersonProfile profile = new UserPersonProfile { WhoAmI = new Person { FirstName = "Ann" } };
            ValidationResults results = new ValidationResults();

            profile.Validate(results);

            Assert.Equal(new[] { "usernameRqd", "lastNameRqd", "PasswordFormatInvalid" }, Messages(results));
            // Ignoring results tagged PasswordFormatInvalid leaves only the name messages, so a
            // profile can be checked without its password format.
            Assert.Equal(new[] { "usernameRqd", "lastNameRqd" },
                Messages(results.FindAll(TagFilter.Ignore, new string[] { "PasswordFormatInvalid" })));
        }
    }
}
