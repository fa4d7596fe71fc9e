/*
 * Checks the rules and edge cases behind the jobs: what is kept or restored around login, how the
 * update check reports results, how nav files count references, which map features are sent to the
 * image, and when the map and image move together. As in JobTests, each test scripts a
 * HostSession. Assertions are mostly limited with After to the output that follows one command, so
 * earlier output can neither satisfy nor break them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on, through the example host.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Returns the output from the last echo of the command onwards. LastIndexOf picks the
        /// final run of a repeated command, and the prefix match lets "select" also find "select
        /// Roads 1". If the command never ran, the index is -1 and Substring throws.
        /// </summary>
        private static string After(string output, string command)
        {
            return output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));
        }

        #region Login

        [Fact]
        public void LoginWithoutRememberMeKeepsNoCredentials()
        {
            using (var session = new HostSession())
            {
                string output = session.Run(HostSession.Login, "page logout");

                var settings = XDocument.Load(session.SettingsFile).Root;
                // Without remember-me the user name is saved empty and no Password element is
                // written at all.
                Assert.Equal(string.Empty, settings.Element("UserName").Value);
                Assert.Null(settings.Element("Password"));
                // After logout the page receives three empty strings, so its login form starts
                // blank.
                Assert.Contains("page: SetLoginParams(\"\", \"\", \"\")", After(output, "page logout"));
            }
        }

        [Fact]
        public void LoginAgainRestoresTheLastMeasurementTool()
        {
            using (var session = new HostSession())
            {
                // AreaTool is chosen during the first login, so after the second login it must be
                // restored instead of the PanTool default.
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_AreaTool", "page logout", "page login alice secret false");

                string relogin = After(output, "page login");
                Assert.Contains("page: setTool(\"AreaTool\") -> True", relogin);
                // PanTool must not appear anywhere in the output after the second login.
                Assert.DoesNotContain("PanTool", relogin);
            }
        }

        #endregion Login

        #region Update check

        [Fact]
        public void SettingsDialogReportsUpToDateAndServerErrors()
        {
            using (var server = new VersionServer("1.0.0.0"))
            using (var session = new HostSession($"<CheckUpdates>false</CheckUpdates><UpdatesUrl>{server.Url}</UpdatesUrl>"))
            {
                // wait 3 gives the check time to answer before show lists the result and Cancel
                // closes the dialog.
                string sameVersion = session.Run(new[] { "click ArcGis_Pro_Connect_SettingsButton", "press Check for updates", "wait 3", "show", "press Cancel" });
                // The same session is used again, but the server now answers with status 500 while
                // still sending the version body.
                server.StatusCode = 500;
                string serverError = session.Run(new[] { "click ArcGis_Pro_Connect_SettingsButton", "press Check for updates", "wait 3", "show", "press Cancel" });

                Assert.Contains("checkForUpdatesResponse: You are using the latest version", sameVersion);
                Assert.Contains("checkForUpdatesResponse: Error checking for updates", serverError);
            }
        }

        #endregion Update check

        #region Adding an image

        [Fact]
        public void NavFileCountsReferencesAndAFailedLayerUndoesItsReference()
        {
            using (var session = new HostSession())
            {
                // The image is added twice, the project is closed, and the image is added a third
                // time.
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_AddImageTool", "click ArcGis_Pro_Connect_AddImageTool",
                    "close", "click ArcGis_Pro_Connect_AddImageTool");

                string nav = Path.Combine(session.AppData, "ArcGISPro", "IMG51507-WHS", "IMG5150720001276N.pxi");
                // Three clicks add only two layers, because the click after close adds none.
                Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("map: layer added: IMG5150720001276N.pxi")));
                // The last field is 2, not 3, so the click whose layer was not added left no
                // reference in the file.
                Assert.Equal("NAV|https://viewer.example/export/IMG5150720001276N.psi| | |2", File.ReadAllText(nav).Trim());
            }
        }

        #endregion Adding an image

        #region Map features on the image

        [Fact]
        public void OnlySelectedFeaturesAreSentWhenSoSet()
        {
            // With OverlayAll off and OverlaySelected on, features are sent only when something is
            // selected.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<OverlayAll>false</OverlayAll><OverlaySelected>true</OverlaySelected>"))
            {
                // "select Roads 1 Wells 2" picks the first Roads feature and the second Wells
                // point, at 51.5073, as numbered in the order they were added.
                string output = session.Run(new[] { "feature Wells point -0.1276,51.5074", "feature Roads polyline -0.1280,51.5073 -0.1272,51.5076",
                    "feature Wells point -0.1276,51.5073" }.Concat(HostSession.Login).ToArray(), "select Roads 1", "select Roads 1 Wells 2");

                string bothLayers = After(output, "select Roads 1 Wells 2");
                // Cutting off the last select's output leaves "select Roads 1" as the final
                // select, so this slice holds only its output.
                string selection = After(output.Substring(0, output.Length - bothLayers.Length), "select");
                // Before any selection, no features are sent at all.
                Assert.DoesNotContain("createMyOverlay", output.Substring(0, output.IndexOf("> select", StringComparison.Ordinal)));
                Assert.Contains("\"polylines\")", selection);
                Assert.DoesNotContain("\"points\")", selection);
                // Wells #1 is not selected, though Roads #1 is.
                Assert.Contains("page: createMyOverlay([[51.5073, -0.1276]],", bothLayers);
            }
        }

        [Fact]
        public void FeaturesOverThePointLimitAreLeftOutAndPolygonsTakeFillAndOutline()
        {
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<PointCountLimit>4</PointCountLimit><OverlayOpacity>false</OverlayOpacity>"))
            {
                string output = session.Run(new[]
                {
                    "feature Roads polyline -0.1280,51.5073 -0.1278,51.5073 -0.1276,51.5074 -0.1272,51.5076 -0.1270,51.5077",
                    "feature Parks polygon -0.1278,51.5073 -0.1274,51.5073 -0.1276,51.5076"
                }.Concat(HostSession.Login).ToArray());

                // A closed ring of three corners has four points, at the limit; the line has five.
                Assert.DoesNotContain("\"polylines\")", output);
                // With OverlayOpacity false the fill opacity is 0.0 instead of the 0.2 seen with
                // defaults; black outline of width 1 and yellow fill are the layer's style.
                Assert.Contains("\"#000000\", \"1\", \"1.0\", \"#FFFF00\", \"0.0\", False, \"true\", \"polygons\")", output);
            }
        }

        [Fact]
        public void EachPartOfALineIsSentOnItsOwn()
        {
            using (var session = new HostSession())
            {
                // A slash separates the two parts of the line.
                string output = session.Run(new[] { "feature Rails polyline -0.1280,51.5072 -0.1278,51.5073 / -0.1274,51.5073 -0.1272,51.5072" }
                    .Concat(HostSession.Login).ToArray());

                // Each part becomes its own inner list instead of being joined to the other.
                Assert.Contains("page: createMyOverlay([[51.5072, -0.128, 51.5073, -0.1278], [51.5073, -0.1274, 51.5072, -0.1272]], \"#008000\"", output);
            }
        }

        [Fact]
        public void NoFeaturesWhenSwitchedOff()
        {
            // OverlayNone selects sending no features at all.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<OverlayAll>false</OverlayAll><OverlayNone>true</OverlayNone>"))
            {
                string output = session.Run(new[] { "feature Wells point -0.1276,51.5074" }.Concat(HostSession.Login).ToArray());

                Assert.DoesNotContain("createMyOverlay", output);
                // Sending no features also deletes any overlays already on the page.
                Assert.Contains("page: DeleteOverlayObjects()", output);
            }
        }

        #endregion Map features on the image

        #region Map and image in step

        [Fact]
        public void ImageMovesOnlyWhenTheMapMovesMoreThan25Pixels()
        {
            using (var session = new HostSession())
            {
                // At 5 m a pixel a thousandth of a degree of longitude is 22 pixels, three are 67.
                string output = session.Run(HostSession.Login, "pan -0.1300 51.5072", "pan -0.1310 51.5072", "pan -0.1340 51.5072",
                    "pan -0.1350 51.5072", "pan -0.1360 51.5072");

                // From the opening spot at -0.1276 to -0.13 is 2.4 thousandths of a degree, about
                // 53 pixels, so the image moves.
                Assert.Contains("page: gotoLocationXY(-0.13, 51.5072)", output);
                // -0.131 is only 22 pixels from -0.13, the last spot sent, so it is held back.
                Assert.DoesNotContain("gotoLocationXY(-0.131,", output);
                // -0.134 is well over 25 pixels from the last spot sent, so the image moves.
                Assert.Contains("page: gotoLocationXY(-0.134, 51.5072)", output);
                // Two small steps add up to more than 25 pixels.
                Assert.DoesNotContain("gotoLocationXY(-0.135,", output);
                // -0.136 is 44 pixels from -0.134, the last spot sent, while -0.135 was only 22,
                // so distance is measured from the last move sent and not from the previous pan.
                Assert.Contains("page: gotoLocationXY(-0.136, 51.5072)", output);
            }
        }

        [Fact]
        public void ProjectClosedHidesTheViewerAndClearsTheMarkerAndFootprints()
        {
            using (var session = new HostSession())
            {
                // The project is closed after login, and show then lists the overlays left on the
                // map.
                string output = session.Run(HostSession.Login, "close", "show");

                string closed = After(output, "close");
                Assert.Contains("pane: ArcGis_Pro_Connect_ViewerDockpane hidden", closed);
                // Three overlays are removed on close: the marker and the two footprint polylines
                // drawn at login.
                Assert.Equal(3, closed.Split('\n').Count(line => line.StartsWith("map: overlay removed")));
                Assert.DoesNotContain("map: overlay ", After(output, "show"));
            }
        }

        [Fact]
        public void APaneShownAgainIsNotNavigatedBackToTheFirstSpot()
        {
            using (var session = new HostSession())
            {
                // While the pane is hidden the viewer is opened at a new spot, and then the pane
                // is shown.
                string output = session.Run(HostSession.Login, "hide", "open -0.1300 51.5100", "show");

                Assert.Single(output.Split('\n'), line => line.StartsWith("page: navigate"));
                // The image reports the new spot, latitude first, without a second navigate.
                Assert.Contains("image at 51.510000, -0.130000", After(output, "show"));
            }
        }

        [Fact]
        public void WithNoMapViewErrorsAreLoggedAndOverlaysComeBackWithIt()
        {
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<RotateMap>true</RotateMap><SyncImageToMap>false</SyncImageToMap>"))
            {
                // The active view is switched to a layout, so rotating and selecting have no map
                // view until "view map" brings one back.
                string output = session.Run(new[] { "feature Roads polyline -0.1280,51.5073 -0.1272,51.5076" }.Concat(HostSession.Login).ToArray(),
                    "view layout", "page rotate", "select Roads 1", "view map", "select Roads 1");

                // Under Mono an error that leaves an async void method is lost without a trace.
                Assert.Contains("RotateMapAsync", File.ReadAllText(Path.Combine(session.AppData, "ViewerLog.txt")));
                // Back in a map view the same selection is sent, so the failed attempts did not
                // stop later overlays.
                Assert.Contains("page: createMyOverlay(", After(output, "view map"));
            }
        }

        [Fact]
        public void ImageLocationIsReadTheSameInACommaDecimalLocale()
        {
            // de_DE uses a comma as the decimal separator.
            using (var session = new HostSession { Language = "de_DE.UTF-8" })
            {
                string output = session.Run(HostSession.Login, "show");

                // The marker still lands at -0.1276, 51.5072, so the image location is read the
                // same whatever the locale.
                Assert.Contains("map: overlay MapPoint marker CIMPictureMarker angle 90 at -0.127600,51.507200", output);
            }
        }

        [Fact]
        public void FootprintSwitchesSavedBeforeTheViewerOpensTakeEffect()
        {
            using (var session = new HostSession())
            {
                // The switches are saved in the settings dialog before Login opens the viewer.
                string output = session.Run(new[] { "click ArcGis_Pro_Connect_SettingsButton", "set DisplayViewRegion false",
                    "set DisplayFootprint false", "press Save" }.Concat(HostSession.Login).ToArray(), "show");

                // With both switches off, no footprint polyline may be drawn once the viewer is
                // open.
                Assert.DoesNotContain("map: overlay Polyline", After(output, "show"));
            }
        }

        #endregion Map and image in step
    }
}
