/*
 * Drives each user-facing job of the add-in end to end through a HostSession. Each test builds a
 * session, optionally seeded with settings XML fragments, and runs a script of commands such as
 * open, click, press, page, feature, pan and show. It then checks the text output of the run and
 * the files left in the session's AppData folder. Assertions match exact output lines, so wording,
 * number formatting and argument order of the logged calls are all part of what is tested. Several
 * tests count lines by prefix to prove that an action happened exactly once or not at all.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ArcGis_Pro_Connect;
using Xunit;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// One test a job, each through the example host as ArcGIS Pro would load and drive the add-in.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void AddInLoadsAndInitializeAppliesTheFootprintSettings()
        {
            // The settings fragments are joined into one string; DisplayLocation false is why the
            // MapPoint marker must be absent while the Polyline footprint still appears.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<DisplayLocation>false</DisplayLocation>"))
            {
                // Run returns everything the host printed for the script as one string, which
                // every assertion below searches.
                string output = session.Run(HostSession.Login);

                Assert.Contains("add-in loaded", output);
                Assert.DoesNotContain("overlay added: MapPoint", output);
                Assert.Contains("overlay added: Polyline", output);
            }
        }

        [Fact]
        public void CoordinateToolOpensTheViewerAtTheSpotAndLaterClicksMoveIt()
        {
            // NodeId N7 must come back as the nodeId query parameter of the viewer URL.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<NodeId>N7</NodeId>"))
            {
                // The first open navigates the page to 51.5072, -0.1276, the spot the assertions
                // expect; the second open at -0.13, 51.51 must move the loaded page rather than
                // reload it.
                string output = session.Run(HostSession.Open, "open -0.1300 51.5100");

                Assert.Contains("page: navigate https://viewer.example/index.php?lat=51.5072&lon=-0.1276&nodeId=N7&productname=CyviRel+Connect+for+ArcGIS+Pro&appid=YOUR_APP_ID", output);
                // The marker starts at the first spot with angle 0; its coordinates are printed to
                // six decimals, longitude first.
                Assert.Contains("overlay added: MapPoint marker CIMPictureMarker angle 0 at -0.127600,51.507200", output);
                // The later spot arrives as gotoLocationXY with longitude first and trailing zeros
                // dropped, so -0.1300 is printed as -0.13.
                Assert.Contains("page: gotoLocationXY(-0.13, 51.51)", output);
                // A single navigate line proves that the second open did not reload the page.
                Assert.Single(output.Split('\n'), line => line.StartsWith("page: navigate"));
            }
        }

        [Fact]
        public void TermsDeclinedRefuseUseAndAreAskedAgain()
        {
            using (var session = new HostSession())
            {
                // The first open is declined and the second accepted, so the refusal must not be
                // remembered and the dialog must come up again.
                string output = session.Run(new[] { "open -0.1276 51.5072", "press Decline", "open -0.1276 51.5072", "press Accept" });

                // The licence dialog is counted by its exact title line; two means once for each
                // open.
                Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("dialog shown: \"CyviRel Connect for ArcGIS Pro - Licence Agreement\"")));
                Assert.Contains("terms not accepted", output);
                Assert.Single(output.Split('\n'), line => line.StartsWith("page: navigate"));
                // Only accepting writes NAVAgree.txt in the session's AppData folder.
                Assert.True(File.Exists(Path.Combine(session.AppData, "NAVAgree.txt")));
            }
        }

        [Fact]
        public void LoginWithRememberMeSavesThePasswordEncryptedAndFillsItInNextTime()
        {
            using (var session = new HostSession())
            {
                // The page reports a login with remember-me set and then a logout, after which the
                // add-in hands the stored credentials back to the page.
                string first = session.Run(HostSession.Open, "page login alice secret true", "page logout");
                // Run is called a second time on the same session, so whatever the first script
                // saved must carry over.
                string second = session.Run(new[] { "open -0.1276 51.5072" });

                // The settings file is XML whose root holds UserName and Password elements.
                var settings = XDocument.Load(session.SettingsFile).Root;
                Assert.Equal("alice", settings.Element("UserName").Value);
                Assert.NotEqual("secret", settings.Element("Password").Value);
                // A fresh Crypto instance decrypts the stored value, so decryption needs no state
                // from the session that saved it.
                Assert.Equal("secret", new Crypto().Decrypt(settings.Element("Password").Value));
                // After login the page tool defaults to PanTool; the "-> True" suffix is the
                // result of the page call.
                Assert.Contains("page: setTool(\"PanTool\") -> True", first);
                Assert.Contains("page: SetLoginParams(\"alice\", \"secret\", \"true\")", first);
                // The second script only opens the viewer, so this fill-in can only come from the
                // saved settings.
                Assert.Contains("page: SetLoginParams(\"alice\", \"secret\", \"true\")", second);
            }
        }

        [Fact]
        public void ViewerToolButtonsSetThePageToolWhileLoggedIn()
        {
            // SearchAddressTool clears the WPF keyboard focus, so it cannot load here.
            string[] buttons = { "Area", "Bearing", "Distance", "Height", "Elevation", "Location", "Extract", "Identify", "Pan", "SaveOrthoImage" };
            // These are paired by position with buttons; two pairs differ in name, since Identify
            // sets QueryTool and SaveOrthoImage sets SaveImageTool.
            string[] tools = { "AreaTool", "BearingTool", "DistanceTool", "HeightTool", "ElevationTool", "LocationTool", "ExtractTool", "QueryTool", "PanTool", "SaveImageTool" };
            using (var session = new HostSession())
            {
                // The first click comes before login and must be refused; every button click after
                // the Login script must reach the page.
                string output = session.Run(new[] { "click ArcGis_Pro_Connect_AreaTool" }
                    .Concat(HostSession.Login).Concat(buttons.Select(b => $"click ArcGis_Pro_Connect_{b}Tool")).ToArray());

                Assert.Contains("ArcGis_Pro_Connect_AreaTool: disabled, not clicked", output);
                foreach (string tool in tools)
                {
                    Assert.Contains($"page: setTool(\"{tool}\") -> True", output);
                }
            }
        }

        [Fact]
        public void ClearAnnotationsClearsTheToolAnnotationsOfThePage()
        {
            using (var session = new HostSession())
            {
                // ClearAnnoTool is clicked only after Login, so the page is loaded when it is
                // cleared.
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_ClearAnnoTool");

                Assert.Contains("page: clearToolAnnotations() -> True", output);
            }
        }

        [Fact]
        public void LogOutLogsOutOfThePageAndDisablesTheButtons()
        {
            using (var session = new HostSession())
            {
                // AreaTool is clicked after logout to check that the page's LogoutSuccess callback
                // disabled the buttons.
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_LogOutTool", "click ArcGis_Pro_Connect_AreaTool");

                Assert.Contains("page: logOut(True)", output);
                Assert.Contains("page -> add-in: LogoutSuccess()", output);
                Assert.Contains("ArcGis_Pro_Connect_AreaTool: disabled, not clicked", output);
            }
        }

        [Fact]
        public void SettingsDialogSavesAndReappliesUnitsContoursAndCompass()
        {
            // Contour lines are on from the start, so setContours is sent once at login and again
            // after Save.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<DisplayCountourLines>true</DisplayCountourLines>"))
            {
                // The set commands only change fields in the dialog; nothing reaches the page
                // until press Save.
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_SettingsButton", "set UnitsMeters true",
                    "set DisplayCompass false", "set MajorDistance 20", "press Save");

                // This is the login-time call, with feet and a major distance of 10.
                Assert.Contains("page: setContours(\"feet\", \"10\", \"#FF0000\", \"2\", \"2\", \"#0000FF\", \"1\")", output);
                // UnitsMeters true is sent to the page as setUnits(0) and is stored as Units 0, as
                // checked below.
                Assert.Contains("page: setUnits(0) -> True", output);
                // Only the unit and the major distance change; the colours and widths keep the
                // values from the first call.
                Assert.Contains("page: setContours(\"meters\", \"20\", \"#FF0000\", \"2\", \"2\", \"#0000FF\", \"1\")", output);
                Assert.Contains("page: hideCompass() -> True", output);
                Assert.Equal("0", XDocument.Load(session.SettingsFile).Root.Element("Units").Value);
            }
        }

        [Fact]
        public void UpdateCheckOnFirstUseShowsTheNewerVersion()
        {
            // There is no NoUpdateCheck here, so the first open checks the local server, which
            // reports 1.0.0.1.
            using (var server = new VersionServer("1.0.0.1"))
            using (var session = new HostSession($"<UpdatesUrl>{server.Url}</UpdatesUrl>"))
            {
                // press OK dismisses the update message after the viewer opens.
                string output = session.Run(HostSession.Open, "press OK");

                Assert.Contains("A new version of this add-on is available! |  | New version 1.0.0.1", output);
                Assert.Contains("https://downloads.example.com/cyvirel-connect/arcgis-pro to download", output);
                // Requests keeps raw URLs in arrival order; the first one asks for the add-in's
                // current version, with the ArcGIS Pro version as a dependency.
                Assert.Contains("/currentVersion?name=arcgisproconnect&dependency[arcgispro]=3.1.0", server.Requests.First());
            }
        }

        [Fact]
        public void HelpWithoutAUserGuideShowsTheDownloadLink()
        {
            using (var session = new HostSession())
            {
                // A default session has no user guide, so Help falls back to a message with a
                // link, which press OK closes.
                string output = session.Run(new[] { "click ArcGis_Pro_Connect_HelpTool", "press OK" });

                Assert.Contains("dialog shown: \"No User Guide\"", output);
                Assert.Contains("LinkLabel msglabel2: Call us on", output);
            }
        }

        [Fact]
        public void FeedbackFormTellsHowToReachTheMakers()
        {
            using (var session = new HostSession())
            {
                // The feedback form is opened and closed; only the contact text it shows is
                // checked.
                string output = session.Run(new[] { "click ArcGis_Pro_Connect_FeedbackTool", "press Close" });

                Assert.Contains("support@example.com", output);
                Assert.Contains("+1 555 010 0100", output);
            }
        }

        [Fact]
        public void FootprintsAreDrawnAndTheMapTurnsWithTheImage()
        {
            // With RotateMap on and SyncImageToMap off, the map is expected to turn with the
            // image.
            using (var session = new HostSession(HostSession.NoUpdateCheck + "<RotateMap>true</RotateMap><SyncImageToMap>false</SyncImageToMap>"))
            {
                // page rotate makes the page report a turn, and show then lists the overlays on
                // the map.
                string output = session.Run(HostSession.Login, "page rotate", "show");

                Assert.Contains("map: overlay Polyline line #FF0000 1 at -0.127744,51.507649", output);
                // Lines are counted over the whole output, so any extra Polyline overlay would
                // fail the test.
                Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("map: overlay Polyline")));
                // heading 90 is the map's rotation after it follows the page's turn.
                Assert.Contains("heading 90,", output);
            }
        }

        [Fact]
        public void LocationMarkerFollowsTheImageAndTurnsWithIt()
        {
            using (var session = new HostSession())
            {
                // The image is moved and turned before show lists the overlays on the map.
                string output = session.Run(HostSession.Login, "page move -0.1300 51.5100", "page rotate", "show");

                // The marker added at the moved spot carries the image's 90 degree turn.
                Assert.Contains("overlay added: MapPoint marker CIMPictureMarker angle 90 at -0.130000,51.510000", output);
                Assert.Contains("map: overlay MapPoint marker CIMPictureMarker angle 0 at -0.130000,51.510000", output);
            }
        }

        [Fact]
        public void MapFeaturesInTheShotAreSentToTheImageInTheirLayerStyle()
        {
            using (var session = new HostSession())
            {
                // Features are loaded before Login so that they exist when the viewer opens; the
                // Far point near 2.35, 48.85 lies well outside the shot around the first spot.
                string output = session.Run(new[] { "feature Roads polyline -0.1280,51.5073 -0.1272,51.5076", "feature Far point 2.35,48.85",
                    "feature Wells point -0.1276,51.5074" }.Concat(HostSession.Login).ToArray());

                // Each part is sent as a flat list of latitude, longitude pairs, followed by the
                // layer's style values as strings and the geometry kind last.
                Assert.Contains("page: createMyOverlay([[51.5073, -0.128, 51.5076, -0.1272]], \"#008000\", \"2\", \"1.0\", \"#ff0000\", \"0.2\", False, \"true\", \"polylines\")", output);
                // The host's markers are blue in the HSV model.
                Assert.Contains("page: createMyOverlay([[51.5074, -0.1276]], \"#0000FF\", \"4\", \"1.0\", \"#0000FF\", \"0.2\", False, \"true\", \"points\")", output);
                // Only output after the open command is searched, because the echo of the feature
                // command itself contains 48.85.
                Assert.DoesNotContain("48.85", output.Substring(output.IndexOf("> open", StringComparison.Ordinal)));
                // The page is asked to draw once the overlays have been sent.
                Assert.Contains("page: RenderAllOverlays()", output);
            }
        }

        [Fact]
        public void ImageFollowsTheMap()
        {
            using (var session = new HostSession())
            {
                // A pan after login should move the image to the map's new centre.
                string output = session.Run(HostSession.Login, "pan -0.1290 51.5080");

                Assert.Contains("page: gotoLocationXY(-0.129, 51.508)", output);
            }
        }

        [Fact]
        public void AddImageWritesTheNavFileAndAddsARasterLayer()
        {
            using (var session = new HostSession())
            {
                string output = session.Run(HostSession.Login, "click ArcGis_Pro_Connect_AddImageTool");

                // The nav file is written in an ArcGISPro subfolder of the session's AppData.
                string nav = Path.Combine(session.AppData, "ArcGISPro", "IMG51507-WHS", "IMG5150720001276N.pxi");
                // The progress dialog has to be shown, the layer added and the dialog closed, in
                // the order of these checks.
                Assert.Contains("dialog shown: \"CyviRel Connect\"", output);
                Assert.Contains("map: layer added: IMG5150720001276N.pxi (RasterLayer " + nav + ")", output);
                Assert.Contains("dialog closed: \"CyviRel Connect\"", output);
                // The file is pipe-separated and ends with a reference count, which is 1 after a
                // single add.
                Assert.Equal("NAV|https://viewer.example/export/IMG5150720001276N.psi| | |1", File.ReadAllText(nav).Trim());
            }
        }

        [Fact]
        public void HidingThePaneClearsTheMarkerAndFootprints()
        {
            using (var session = new HostSession())
            {
                // The pane is hidden after login and then shown again.
                string output = session.Run(HostSession.Login, "hide", "show");

                Assert.Contains("pane: ArcGis_Pro_Connect_ViewerDockpane hidden", output);
                // Nothing after show may redraw an overlay, so hiding the pane must have cleared
                // them.
                Assert.DoesNotContain("map: overlay ", output.Substring(output.IndexOf("> show", StringComparison.Ordinal)));
            }
        }

        [Fact]
        public void LogFileIsWrittenInTheAppDataFolder()
        {
            using (var session = new HostSession())
            {
                session.Run(HostSession.Open);

                // [DEBUG] entries prove that logging runs at debug level and writes to
                // ViewerLog.txt.
                Assert.Contains("[DEBUG]", File.ReadAllText(Path.Combine(session.AppData, "ViewerLog.txt")));
            }
        }
    }
}
