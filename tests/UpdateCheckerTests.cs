/*
 * Unit tests for UpdateChecker's version comparison and its refusal of bad input, built on real
 * ApplicationInfo and HttpWrapper instances.
 */
using System;
using ArcGis_Pro_Connect;
using Xunit;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// How the update check reads and compares versions.
    /// </summary>
    public class UpdateCheckerTests
    {
        private readonly UpdateChecker _checker;

        public UpdateCheckerTests()
        {
            // TestAppData.Folder is read only for its side effects before the checker is built;
            // its value is discarded.
            _ = TestAppData.Folder;
            _checker = new UpdateChecker(new ApplicationInfo(), new HttpWrapper());
        }

        [Fact]
        public void CompareVersionsComparesEveryField()
        {
            Assert.Equal(-1, _checker.CompareVersions("1.0.0.0", "1.0.0.1"));
            Assert.Equal(1, _checker.CompareVersions("1.2.0.0", "1.1.9.9"));
            Assert.Equal(0, _checker.CompareVersions("1.0.0.1", "1.0.0.1"));
        }

        [Fact]
        public void VersionsThatCannotBeComparedAreRefused()
        {
            // Different field counts and non-numeric fields both raise ArgumentException.
            Assert.Throws<ArgumentException>(() => _checker.CompareVersions("1.0", "1.0.0"));
            Assert.Throws<ArgumentException>(() => _checker.CompareVersions("1.a", "1.0"));
            Assert.Throws<ArgumentNullException>(() => _checker.GetVersionNumber(null));
        }
    }
}
