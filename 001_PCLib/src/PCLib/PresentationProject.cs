/*
 * Keeps a list of presentation items, each pointing at a slide file in its own numbered folder,
 * together with display settings and the path of the program that shows them, and saves or loads
 * the whole tree as one XML file. Dirty tracking is layered: the project reads dirty if its own
 * flag or any item's flag is set; an item checks its own flag, its item options and its timer
 * options; and clearing a flag clears every layer beneath it. StartPresentation runs the external
 * program on an item's file and can show a countdown window that closes when that program exits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace PCLib
{
    [Serializable]
    public class PresentationProject
    {
        private Guid projectID;
        private string projectLocation = "";
        private string projectName = "";
        private bool isDirty = false;
        private string description = "";
        private string headerText = "";
        private int headerHeight = 200;
        private List<PresentationItem> items = null;
        private string pptExePath = "";
        private string bckImg = "";
        private PageTransitionType transitionType = PageTransitionType.Fade;
        
        /// <summary>
        /// The list is created here rather than on first use, because the IsDirty getter and setter
        /// and Load all iterate Items without a null check.
        /// </summary>
        public PresentationProject()
        {
            projectID = Guid.NewGuid();
            items = new List<PresentationItem>();
        }

        public string ProjectLocation
        {
            get
            {
                return projectLocation;
            }
            set
            {
                projectLocation = value;
                IsDirty = true;
            }
        }

        public string ProjectName
        {
            get
            {
                return projectName;
            }
            set
            {
                projectName = value;
                IsDirty = true;
            }
        }

        [XmlAttribute]
        public Guid ProjectID
        {
            get
            {
                return projectID;
            }
            set
            {
                projectID = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// True when the project's own flag or any item's flag is set; the loop stops at the first
        /// dirty item. With no items, only the project's own flag counts.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get
            {
                bool ret = isDirty;
                if (!ret)
                {
                    foreach (var item in this.Items)
                    {
                        ret = item.IsDirty;
                        if (ret) break;
                    }
                }
                return ret;
            }
            // Private, so only Save and Load can clear it, while every property setter raises it.
            // Setting false also clears each item, which in turn clears that item's options and
            // timer flags, so the whole tree reads clean. Setting true leaves the items as they
            // are.
            private set
            {
                isDirty = value;

                if (!isDirty)
                {
                    foreach (var item in Items)
                    {
                        item.IsDirty = false;
                    }
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                IsDirty = true;
            }
        }

        public string HeaderText
        {
            get
            {
                return headerText;
            }
            set
            {
                headerText = value;
                IsDirty = true;
            }
        }

        public int HeaderHeight
        {
            get
            {
                return headerHeight;
            }
            set
            {
                headerHeight = value;
                IsDirty = true;
            }
        }


        public string PptExePath
        {
            get
            {
                return pptExePath;
            }
            set
            {
                pptExePath = value;
                IsDirty = true;
            }
        }

        public string BackgroundImagePath
        {
            get
            {
                return bckImg;
            }
            set
            {
                bckImg = value;
                IsDirty = true;
            }
        }

        public PageTransitionType TransitionType
        {
            get
            {
                return transitionType;
            }
            set
            {
                transitionType = value;
                IsDirty = true;
            }
        }
     
        /// <summary>
        /// Get-only, so callers add and remove items on this list directly. Those changes do not
        /// raise the project's own flag, although a newly built item starts dirty. On load, the
        /// serializer adds items to this same list.
        /// </summary>
        public List<PresentationItem> Items
        {
            get 
            { 
                return items; 
            }

        }

        /// <summary>
        /// Parses each item's FolderName as an integer, keeps the largest and returns one more,
        /// padded to three digits. A name that TryParse rejects counts as 0. Example: folders 001,
        /// 004 and Intro give a maximum of 4, so the result is 005. With no items the result is
        /// 001, and past 999 the number simply grows, as in 1000.
        /// </summary>
        public string GetNextFolderName()
        {
            //determines the next folder ID.  This makes up the ID and it's really irrelevant.  Will always go up.
            int intID = 0;
            int maxId = 0;
            foreach (var item in Items)
            {
                Int32.TryParse(item.FolderName, out intID);
                maxId = Math.Max(intID, maxId);
            }
            return (maxId + 1).ToString("000");
        }

        /// <summary>
        /// Writes the whole project, items included, to fn and replaces any existing file. The
        /// dirty flags across the tree are cleared only after Serialize returns, so they stay set
        /// if writing throws.
        /// </summary>
        public void Save(string fn)
        {
            FileStream f = new FileStream(fn, FileMode.Create);
            XmlSerializer x = new XmlSerializer(typeof(PresentationProject));

            x.Serialize(f, this);
            f.Close();
            f.Dispose();
            this.IsDirty = false;
        }

        /// <summary>
        /// Returns null, without error, when fn does not exist. A file that the serializer cannot
        /// read reaches the caller as InvalidOperationException.
        /// </summary>
        public static PresentationProject Load(string fn)
        {
            try
            {
                PresentationProject p = null;

                if (File.Exists(fn))
                {
                    FileStream f = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.Read);
                    try
                    {
                        XmlSerializer x = new XmlSerializer(typeof(PresentationProject));
                        // After deserializing, the loop below restores each item's Project link.
                        // That property is XmlIgnore and so is absent from the file, and
                        // StartPresentation needs it to build paths.
                        p = x.Deserialize(f) as PresentationProject;

                        //Associate the item with the project.
                        foreach (var item in p.Items) item.Project = p;
                    }
                    catch (InvalidOperationException)
                    {
                        //This is the case where an old pptm file was open and the file saved under a new incompatible 
                        //format and now we can't open the file.
                        //close the file.
                        f.Close();
                        f.Dispose();
                        throw; //Pass it on; the file stays.
                    }
                    finally
                    {                        
                        f.Close();
                        f.Dispose();
                    }
                }
                // The serializer calls the property setters while reading, and each one marks the
                // project or an item dirty; this reset is what makes a freshly loaded project read
                // clean.
                if (p != null) p.IsDirty = false; //We are loading.  Should not be dirty.
                return p;
            }
            catch (Exception ex)
            {
                throw ex; //pass it on.
            }
            
        }
    }

    /// <summary>
    /// One entry in a project: a title, an author, a folder and a list of files, plus display
    /// options and timer options.
    /// </summary>
    [Serializable]
    public class PresentationItem
    {
        private Guid itemID;
        private string title = "";
        private string author;
        private string folderName;
        private PresentationProject project;
        private PresentationItemOptions itemOptions;

        private List<PresentationItemFile> files = null;
        private TimerOptions timer = null;
        private bool isDirty = false;

        

        private PresentationChanger.fTimer fTim = null;

        /// <summary>
        /// The sub-objects are built first, because the IsDirty getter reads ItemOptions and
        /// TimerOptions without null checks. A new item starts dirty and gets a fresh ItemID.
        /// </summary>
        public PresentationItem()
        {
            TimerOptions = new TimerOptions();
            Files = new List<PresentationItemFile>();
            ItemOptions = new PresentationItemOptions();
            IsDirty = true;
            ItemID = Guid.NewGuid();
        }

        /// <summary>
        /// Builds an item for one slide file. The file becomes the item's only entry, the folder is
        /// the project's next free number, and the title is the file name without its extension, so
        /// D:\Decks\Talk.pptx gives the title Talk. The item is not added to project.Items here, so
        /// two items built before either is added get the same folder name.
        /// </summary>
        public PresentationItem(string presentationFile, PresentationProject project)
            : this()
        {
            Project = project;
            this.Files.Add(new PresentationItemFile(presentationFile));
            this.FolderName = project.GetNextFolderName();
            this.Title = Path.GetFileNameWithoutExtension(presentationFile);
            IsDirty = true;
        }

        [XmlAttribute]
        public Guid ItemID
        {
            get
            {
                return itemID;
            }
            set
            {
                itemID = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Back-reference to the owning project. It is not serialized, so Load restores it, and
        /// StartPresentation requires it to be set.
        /// </summary>
        [XmlIgnore]
        public PresentationProject Project
        {
            get
            {
                return project;
            }
            set
            {
                project = value;
            }
        }

        /// <summary>
        /// True when the item itself, its ItemOptions or its TimerOptions changed. Setting true
        /// touches only the item's own flag.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get
            {
                return isDirty || 
                    ItemOptions.IsDirty ||
                    TimerOptions.IsDirty;
            }

            internal set
            {
                isDirty = value;
                if (!isDirty)
                {
                    //We want to be able to determine if any items are dirty, so this is one way to do it.
                    //By setting all items not dirty when dirty is set false, we can test any item and pick up on item options or file options.
                    ItemOptions.IsDirty = false;
                    TimerOptions.IsDirty = false;
                }
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                IsDirty = true;
            }
        }

        public string Author
        {
            get
            {
                return author;
            }
            set
            {
                author = value;
                IsDirty = true;
            }
        }

        public string FolderName
        {
            get
            {
                return folderName;
            }
            set
            {
                folderName = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Picks the one file whose extension is a slide format. It returns null when none
        /// qualifies, and SingleOrDefault throws InvalidOperationException when more than one does.
        /// </summary>
        public PresentationItemFile PresentationFile
        {
            get
            {
                var query = from f in Files
                            where f.IsPresentation == true
                            select f;
                return query.SingleOrDefault();
            }
        }

        /// <summary>
        /// Replacing ItemOptions or TimerOptions does not raise the item's own flag. The change
        /// shows only if the new object's own IsDirty is true, as it is for a new TimerOptions or
        /// for any clone.
        /// </summary>
        public PresentationItemOptions ItemOptions
        {
            get
            {
                return itemOptions;
            }
            set
            {
                itemOptions = value;
            }
        }

        //Directory Properties
        public List<PresentationItemFile> Files
        {
            get
            {
                return files;
            }
            private set
            {
                files = value;
            }
        }

        public TimerOptions TimerOptions
        {
            get { return timer; }
            set { timer = value; }
        }


        /// <summary>
        /// Runs PptExePath with /S and the quoted path
        /// ProjectLocation\ProjectName\FolderName\DestinationFileName, so the file in the item's
        /// folder is shown, not the source file. The quotes keep a path that contains spaces as one
        /// argument. Exited fires only because EnableRaisingEvents is set. The method returns at
        /// once, and the countdown window runs alongside the program.
        /// </summary>
        public void StartPresentation()
        {
            string fn = Path.Combine(Project.ProjectLocation, Project.ProjectName, FolderName, PresentationFile.DestinationFileName);
            System.Diagnostics.ProcessStartInfo pStart = new System.Diagnostics.ProcessStartInfo(Project.PptExePath, "/S \"" + fn + "\"");

            var p = System.Diagnostics.Process.Start(pStart);
            p.EnableRaisingEvents = true;
            p.Exited += new EventHandler(p_Exited);

            if (TimerOptions.Enabled)
            {
                // fTimer sizes itself in its constructor, so its Width and Height are already
                // final when the position is computed below.
                fTim = new PresentationChanger.fTimer(TimerOptions);

                using (Font f = new Font(TimerOptions.Font.FontFamily, (float)TimerOptions.Font.FontSize))
                using (Graphics g = fTim.CreateGraphics())
                {
                    Size opSize = new Size((int)(g.MeasureString("00:00", f).Width + 14), f.Height + 20);

                    Point p2;
                    // Positions the window within the primary screen's working area. Example: a
                    // working area 1920 wide and a window 123 wide put TopCenter at x = 960 - 61 =
                    // 899 and y = 0. TopLeft, and any value not listed, falls to the default of
                    // (0, 0).
                    switch (TimerOptions.TimerPosition)
                    {
                        case System.Drawing.ContentAlignment.MiddleCenter:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - fTim.Width / 2, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - fTim.Height / 2);
                            break;

                        case System.Drawing.ContentAlignment.MiddleLeft:
                            p2 = new Point(0, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - fTim.Height / 2);
                            break;

                        case System.Drawing.ContentAlignment.TopCenter:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - fTim.Width / 2, 0);
                            break;

                        case System.Drawing.ContentAlignment.TopRight:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - fTim.Width, 0);
                            break;

                        case System.Drawing.ContentAlignment.BottomCenter:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - fTim.Width / 2, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - fTim.Height);
                            break;

                        case System.Drawing.ContentAlignment.BottomLeft:
                            p2 = new Point(0, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - fTim.Height);
                            break;

                        case System.Drawing.ContentAlignment.BottomRight:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - fTim.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - fTim.Height);
                            break;

                        case System.Drawing.ContentAlignment.MiddleRight:
                            p2 = new Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - fTim.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - fTim.Height / 2);
                            break;
                        default:
                            p2 = new Point(0, 0);
                            break;
                    }

                    fTim.Location = p2;
                }
                fTim.Show();
            }
        }

        /// <summary>
        /// Process.Exited is raised off the window's thread, so Close is routed through Invoke.
        /// Nothing happens if no countdown window was shown or its handle no longer exists.
        /// </summary>
        private void p_Exited(object sender, EventArgs e)
        {
            Action<object> closeTimer = (o => fTim.Close());

            if (fTim != null)
            {
                if (fTim.IsHandleCreated) fTim.Invoke(closeTimer, new object());
            }
        }

        /// <summary>
        /// Since a presentation item is unique through the unique ItemID generated at creation, the Equals operator should use
        /// the unique key.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Items match on ItemID alone, so Contains, Remove and IndexOf on Items find an item
            // by ID even through a different instance. Any other object falls back to the base
            // comparison.
            PresentationItem p = obj as PresentationItem;
            if (p != null)
            {
                return p.ItemID.Equals(this.ItemID);
            }
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Hashes ItemID so that it agrees with Equals. Changing ItemID while the item is held in a
        /// hash set or as a dictionary key leaves it filed under the old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ItemID.GetHashCode();
        }

    }

    public class PresentationItemFile : ISyncFile
    {
        private string sourceFN = "";
        private string destinationFN = "";

        public PresentationItemFile()
        {
        }

        public PresentationItemFile(string sourceFilename)
        {
            SourceFileName = sourceFilename;
        }

        #region Files
        /// <summary>
        /// The first non-empty source name sets DestinationFileName to its bare file name, so
        /// D:\Decks\Talk.pptx gives Talk.pptx. Later source changes leave an existing destination
        /// name alone.
        /// </summary>
        public string SourceFileName
        {
            get
            {
                return sourceFN;
            }
            set
            {
                sourceFN = value;
                if (string.IsNullOrEmpty(destinationFN)) destinationFN = Path.GetFileName(sourceFN);
            }
        }

        public string DestinationFileName
        {
            get
            {
                return destinationFN;
            }
            set
            {
                destinationFN = value;
            }
        }

        public string Extension
        {
            get 
            { 
                return Path.GetExtension(DestinationFileName).ToLower(); 
            }
        }

        /// <summary>
        /// Checks the destination's extension against five slide formats, ignoring case. An empty
        /// destination, or one without an extension, gives false.
        /// </summary>
        public bool IsPresentation
        {
            get
            {
                switch (Path.GetExtension(DestinationFileName).ToLower())
                {
                    case ".ppt":
                    case ".pptx":
                    case ".pptm":
                    case ".pps":
                    case ".ppsx":
                        return true;

                    default:
                        return false;
                }
            }
        }
        #endregion

    }   
}
