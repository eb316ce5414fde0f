/*
 * xUnit tests for PCLib presentation projects and the PresentationChanger countdown overlay. xUnit
 * makes a new instance for each test, so every test gets its own temporary directory, made in the
 * constructor and removed in Dispose. The tests cover a save and load round trip with dirty
 * tracking, which file counts as the presentation, the next folder name, and StartPresentation run
 * against the viewer under stubs/viewer. They also drive the fTimer countdown directly. The tests
 * wait through Ui.WaitFor, which pumps the message loop so that form timers can tick.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PCLib;
using PresentationChanger;
using Xunit;

namespace Tests
{
    public class PCLibTests : IDisposable
    {
        /// <summary>
        /// Format "N" gives 32 hex digits without dashes, so the name is unique for each test
        /// instance.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pclib-" + Guid.NewGuid().ToString("N"));

        public PCLibTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive, so the Demo folder tree and viewer.log go with it.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ProjectSavedAndLoadedKeepsItemsAndOptions()
        {
            PresentationProject project = new PresentationProject { ProjectName = "Demo" };
            PresentationItem first = new PresentationItem(Path.Combine(dir, "Uvod.pptx"), project);
            project.Items.Add(first);
            PresentationItem second = new PresentationItem(Path.Combine(dir, "Zaključak.ppt"), project);
            project.Items.Add(second);
            second.ItemOptions.TitleColor = Color.FromArgb(10, 20, 30);
            second.ItemOptions.TitleFont = new FontDefinition("Arial", 22) { Italic = true };
            second.TimerOptions.TimerPosition = ContentAlignment.BottomLeft;
            second.TimerOptions.Value = "05:30";
            second.TimerOptions.BackColor = Color.Navy;

            string fn = Path.Combine(dir, "project.xml");
            project.Save(fn);
            // Saving clears the dirty flag, and loading must also give a clean project.
            Assert.False(project.IsDirty);

            PresentationProject loaded = PresentationProject.Load(fn);
            Assert.False(loaded.IsDirty);
            // Folder names follow the order in which items were added, and each title is its file
            // name without the extension.
            Assert.Equal(new[] { "001", "002" }, loaded.Items.Select(i => i.FolderName));
            Assert.Equal(new[] { "Uvod", "Zaključak" }, loaded.Items.Select(i => i.Title));
            // The back-reference of every loaded item points at the loaded project, not at the
            // saved one.
            Assert.All(loaded.Items, i => Assert.Same(loaded, i.Project));
            PresentationItem item = loaded.Items[1];
            Assert.Equal(second.ItemID, item.ItemID);
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), item.ItemOptions.TitleColor.ToArgb());
            // TitleHoverColor was never set, so Gold is its default and survives the round trip.
            Assert.Equal(Color.Gold.ToArgb(), item.ItemOptions.TitleHoverColor.ToArgb());
            Assert.Equal("Arial", item.ItemOptions.TitleFont.FontFamily);
            Assert.Equal(22, item.ItemOptions.TitleFont.FontSize);
            Assert.True(item.ItemOptions.TitleFont.Italic);
            Assert.Equal(ContentAlignment.BottomLeft, item.TimerOptions.TimerPosition);
            Assert.Equal("05:30", item.TimerOptions.Value);
            Assert.Equal(Color.Navy.ToArgb(), item.TimerOptions.BackColor.ToArgb());

            // A change to an option nested two levels down is enough to mark the whole project
            // dirty.
            item.TimerOptions.Opacity = 0.9;
            Assert.True(loaded.IsDirty);

            // A missing file gives null, but a truncated one throws, and the bad file is left on
            // disk.
            Assert.Null(PresentationProject.Load(Path.Combine(dir, "missing.xml")));
            File.WriteAllText(fn, "<PresentationProject><Items><PresentationItem>");
            Assert.Throws<InvalidOperationException>(() => PresentationProject.Load(fn));
            Assert.True(File.Exists(fn));
        }

        [Fact]
        public void ItemRulesPickPresentationAndNextFolder()
        {
            PresentationProject project = new PresentationProject();
            PresentationItem item = new PresentationItem("notes.txt", project);
            // A .txt file is not taken as the presentation, so there is none until a presentation
            // file is added.
            Assert.Null(item.PresentationFile);
            item.Files.Add(new PresentationItemFile("Talk.PPS"));
            // The extension match ignores case, as ".PPS" is accepted.
            Assert.Equal("Talk.PPS", item.PresentationFile.DestinationFileName);
            Assert.NotNull(new PresentationItem("Show.ppsx", project).PresentationFile);

            item.FolderName = "009";
            project.Items.Add(item);
            project.Items.Add(new PresentationItem("b.ppt", project) { FolderName = "x" });
            // "009" is the highest numeric folder name, so the next one is 010, kept at three
            // digits; the non-numeric name "x" does not change the result.
            Assert.Equal("010", project.GetNextFolderName());
        }

        private PresentationItem ItemInProject(string value, bool timerEnabled)
        {
            PresentationProject project = new PresentationProject
            {
                ProjectLocation = dir,
                ProjectName = "Demo",
                PptExePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/viewer/pptview"))
            };
            PresentationItem item = new PresentationItem(Path.Combine(dir, "Uvod.pptx"), project);
            project.Items.Add(item);
            item.TimerOptions.Value = value;
            item.TimerOptions.Enabled = timerEnabled;
            // StartPresentation opens ProjectLocation/ProjectName/FolderName/file name, so an
            // empty file is placed there.
            Directory.CreateDirectory(Path.Combine(dir, "Demo", "001"));
            File.WriteAllText(Path.Combine(dir, "Demo", "001", "Uvod.pptx"), "");
            // Set on the test process, so the viewer started as a child process inherits both
            // variables.
            Environment.SetEnvironmentVariable("VIEWER_LOG", Path.Combine(dir, "viewer.log"));
            Environment.SetEnvironmentVariable("VIEWER_SECONDS", "2");
            return item;
        }

        private static fTimer Overlay()
        {
            // SingleOrDefault throws if more than one overlay is open, so an overlay left over
            // from another test makes this fail.
            return Application.OpenForms.OfType<fTimer>().SingleOrDefault();
        }

        private string ViewerLog()
        {
            string log = Path.Combine(dir, "viewer.log");
            // Null until the viewer has written its log.
            return File.Exists(log) ? File.ReadAllText(log).Trim() : null;
        }

        [Fact]
        public void StartPresentationShowsOverlayUntilViewerExits()
        {
            PresentationItem item = ItemInProject("00:03", true);
            item.StartPresentation();

            fTimer overlay = Overlay();
            Assert.NotNull(overlay);
            Assert.Equal("00:03", Ui.Find<Label>(overlay, "lblTimer").Text);
            // With the default TimerPosition the overlay sits in the top-right corner of the
            // primary screen's working area.
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width, overlay.Right);
            Assert.Equal(0, overlay.Top);
            Ui.WaitFor(() => ViewerLog() != null, "the viewer");
            Assert.Equal(Path.Combine(dir, "Demo", "001", "Uvod.pptx"), ViewerLog());
            // The overlay closes by itself after the viewer exits, within WaitFor's default ten
            // seconds.
            Ui.WaitFor(() => Overlay() == null, "the overlay to close");
        }

        [Fact]
        public void StartPresentationWithoutTimerShowsNoOverlay()
        {
            PresentationItem item = ItemInProject("00:03", false);
            item.StartPresentation();
            Ui.WaitFor(() => ViewerLog() != null, "the viewer");
            // Lets any pending form appear before checking that no overlay was opened.
            Application.DoEvents();
            Assert.Null(Overlay());
        }

        [Fact]
        public void OverlayCountsDownAndStopsRedAtZero()
        {
            TimerOptions opts = new TimerOptions
            {
                Value = "00:02",
                ForeColor = Color.Yellow,
                BackColor = Color.Blue,
                Opacity = 0.7,
                Font = new FontDefinition("DejaVu Sans", 20) { Bold = true }
            };
            using (fTimer overlay = new fTimer(opts))
            {
                Label label = Ui.Find<Label>(overlay, "lblTimer");
                Assert.Equal(Color.Yellow, label.ForeColor);
                Assert.Equal(Color.Blue, overlay.BackColor);
                Assert.Equal(0.7, overlay.Opacity, 2);
                Assert.Equal(20f, label.Font.Size);
                Assert.True(label.Font.Bold);
                overlay.Show();

                Assert.Equal("00:02", label.Text);
                Ui.WaitFor(() => label.Text == "00:01", "00:01");
                Assert.NotEqual(Color.Red, label.BackColor);
                Ui.WaitFor(() => label.Text == "00:00", "00:00");
                Assert.Equal(Color.Red, label.BackColor);
                // At zero the label turns red and the opacity goes from 0.7 to 0.8.
                Assert.Equal(0.8, overlay.Opacity, 2);
                // A further 1.5 seconds shows that the countdown stops at 00:00 and does not go
                // below it.
                DateTime wait = DateTime.Now.AddSeconds(1.5);
                Ui.WaitFor(() => DateTime.Now > wait, "another second");
                Assert.Equal("00:00", label.Text);
            }
            using (fTimer overlay = new fTimer(new TimerOptions { Value = "75" }))
            {
                overlay.Show();
                Label label = Ui.Find<Label>(overlay, "lblTimer");
                // A value without a colon is read as minutes: "75" becomes 74:59 after the first
                // tick.
                Ui.WaitFor(() => label.Text == "74:59", "74:59");
            }
        }
    }
}
