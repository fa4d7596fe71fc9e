/*
 * Tests the licence agreement check by subclassing TermsAndConditions. The subclass points the
 * installation path and the agreement file at a temporary folder, records error messages instead
 * of showing them, and plugs in a form that returns a preset answer and counts how often it was
 * shown. xUnit creates a new instance for each test, so every test gets its own random folder and
 * agreement files cannot leak from one test to another.
 */
using System.IO;
using System.Windows.Forms;
using ArcGis_Pro_Connect;
using ArcGis_Pro_Connect.UI;
using Xunit;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// The licence check: the agreement file per product version, declining, a missing licence.
    /// </summary>
    public class TermsAndConditionsTests
    {
        /// <summary>
        /// The folder is created under TestAppData.Folder with a random name, once for each test
        /// instance.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(TestAppData.Folder, Path.GetRandomFileName())).FullName;

        private string AgreeFile => Path.Combine(_folder, "NAVAgree.txt");

        /// <summary>
        /// withLicence false leaves out the RTF licence file to reach the not-installed error path;
        /// the form is registered with the terms object before the answer is set.
        /// </summary>
        private TestTerms NewTerms(DialogResult answer, bool withLicence = true)
        {
            if (withLicence)
            {
                File.WriteAllText(Path.Combine(_folder, "SoftwareLicense_CyviRel.rtf"), @"{\rtf1 Licence}");
            }

            var terms = new TestTerms(_folder);
            terms.SetTestTermsAndConditionsForm(terms.Form);
            terms.Form.Answer = answer;
            return terms;
        }

        [Fact]
        public void AcceptingWritesTheAgreementForThisVersionAndIsNotAskedAgain()
        {
            var terms = NewTerms(DialogResult.Yes);

            Assert.True(terms.EnforceTermsAndConditions());
            // The second call must succeed from the stored agreement alone, without showing the
            // form again.
            Assert.True(terms.EnforceTermsAndConditions());

            Assert.Equal(1, terms.Form.Shown);
            // The first line of the file records the product version that was accepted.
            Assert.NotEmpty(File.ReadAllLines(AgreeFile)[0]);
            Assert.EndsWith("SoftwareLicense_CyviRel.rtf", terms.Form.TermsAndConditionsFile);
        }

        [Fact]
        public void AnotherProductVersionAsksAgain()
        {
            // An agreement recorded for version 0.0.1 must not count for the current product
            // version.
            File.WriteAllText(AgreeFile, "0.0.1\n");
            var terms = NewTerms(DialogResult.Yes);

            Assert.True(terms.EnforceTermsAndConditions());

            Assert.Equal(1, terms.Form.Shown);
            // Accepting again replaces the old version in the first line.
            Assert.NotEqual("0.0.1", File.ReadAllLines(AgreeFile)[0]);
        }

        [Fact]
        public void DecliningRefusesAndWritesNothing()
        {
            var terms = NewTerms(DialogResult.No);

            Assert.False(terms.EnforceTermsAndConditions());

            // Declining must not create the agreement file at all.
            Assert.False(File.Exists(AgreeFile));
        }

        [Fact]
        public void MissingLicenceFileShowsTheErrorAndRefuses()
        {
            var terms = NewTerms(DialogResult.Yes, withLicence: false);

            Assert.False(terms.EnforceTermsAndConditions());

            // Without the licence file the form is never shown, and the error text is recorded
            // through ShowErrorMessage.
            Assert.Equal(0, terms.Form.Shown);
            Assert.Equal("This add-in does not appear to be correctly installed.", terms.Error);
        }

        /// <summary>
        /// The overrides redirect both file locations to the test folder and capture the last error
        /// message.
        /// </summary>
        private sealed class TestTerms : TermsAndConditions
        {
            private readonly string _folder;

            public TestTerms(string folder)
            {
                _folder = folder;
            }

            public AnsweringForm Form { get; } = new AnsweringForm();

            public string Error { get; private set; }

            public override void ShowErrorMessage(string message)
            {
                Error = message;
            }

            internal override string GetExtensionInstallationPath() => _folder;

            internal override string GetAgreeFilePath() => Path.Combine(_folder, "NAVAgree.txt");
        }

        /// <summary>
        /// The licence dialog as a user answers it.
        /// </summary>
        private sealed class AnsweringForm : IJallenexTermsForm
        {
            public DialogResult Answer { get; set; }

            public int Shown { get; private set; }

            public string TermsAndConditionsFile { get; set; }

            /// <summary>
            /// Stays None until ShowDialog has been called, then reports the preset answer.
            /// </summary>
            public DialogResult DialogResult => Shown > 0 ? Answer : DialogResult.None;

            public DialogResult ShowDialog()
            {
                Shown++;
                return Answer;
            }
        }
    }
}
