/*
 * A Windows Forms editor that lays pictures out on a canvas the size of the desktop working area,
 * zooms that canvas, and saves the result as a project file, as an image in a chosen format, or as
 * the desktop wallpaper. MainForm owns the canvas panel and the shared state: the zoom percent,
 * the SelectedSlides list and its count of proportional slides, the copy buffer stream, the
 * crop-mode flag and the saved flag. Menu items, toolbar buttons, keys and context-menu items all
 * lead into a small set of public functions. Each picture is a nested Slide control that calls
 * back into the form through Predok to update the selection, the property fields and the saved
 * flag, so Predok must be set before a slide is selected or made proportional. Slide coordinates
 * are kept at the current zoom and are turned back into desktop pixels only when the image is
 * rendered, while a CropBevel frame dragged over a slide in crop mode can later be applied or
 * discarded.
 */
using System;
using System.Drawing;
using System.Collections; 
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices; //DllImport
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;


namespace WLCompositor
{

	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		#region Режимы окна
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.ImageList ImageLst;
		private System.Windows.Forms.OpenFileDialog OpenDialog;
		private System.Windows.Forms.SaveFileDialog SaveDialog;
		private System.Windows.Forms.ToolBar MainToolBar;
		private System.Windows.Forms.Panel GroupPanel;
		private System.Windows.Forms.Panel DeskPanel;
        private System.Windows.Forms.Panel Wallpaper;
        public  System.Windows.Forms.ContextMenu PMenu;
        public  System.Windows.Forms.MenuItem BrToF;
        public  System.Windows.Forms.MenuItem SenToB;
        public  System.Windows.Forms.MenuItem OneF;
        public  System.Windows.Forms.MenuItem OneB;
        public  System.Windows.Forms.MenuItem Cpy;
        public  System.Windows.Forms.MenuItem Ct;
        public  System.Windows.Forms.MenuItem Pst;
        public  System.Windows.Forms.MenuItem Dlte;
        public  System.Windows.Forms.MenuItem SelA;
        private System.Windows.Forms.MenuItem NewProj;
        private System.Windows.Forms.MenuItem Soh;
        private System.Windows.Forms.MenuItem SohA;
        private System.Windows.Forms.MenuItem Ext;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem MSelA;
        private System.Windows.Forms.MenuItem MCpy;
        private System.Windows.Forms.MenuItem MCt;
        private System.Windows.Forms.MenuItem MDlte;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem MBrToF;
        private System.Windows.Forms.MenuItem MSenToB;
        private System.Windows.Forms.MenuItem MOneF;
        private System.Windows.Forms.MenuItem MOneB;
        private System.Windows.Forms.MenuItem MAddI;
        private System.Windows.Forms.MenuItem Hlp;
        private System.Windows.Forms.MenuItem Abt;
        private System.Windows.Forms.MenuItem OpP;
        private System.Windows.Forms.MenuItem Simg;
		private System.Windows.Forms.TextBox ScalEdt;
		private System.Windows.Forms.ColorDialog AnothColor;
		private System.Windows.Forms.Panel GroupCnt;
		private System.Windows.Forms.Label lbCol;
		private System.Windows.Forms.Panel ChCol;
		private System.Windows.Forms.Button SetBut;
		private System.Windows.Forms.Button DrBut;
		private System.Windows.Forms.ListView ColorsLst;
		private System.Windows.Forms.Button btUp;
		private System.Windows.Forms.Button btLeft;
		private System.Windows.Forms.Button btDown;
		private System.Windows.Forms.Button btRight;
        private System.Windows.Forms.MenuItem MPst;
        public  System.Windows.Forms.MenuItem AImage;
		public static AbForm AbDialog;
		public static CloseForm ClForm;
        private Panel PropPanel;
        private TextBox tbLeft;
        private TextBox tbWidth;
        private TextBox tbTop;
        private TextBox tbHeight;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private CheckBox cbPropor;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem ZoomB;
        private System.Windows.Forms.MenuItem ZoomM;
        private System.Windows.Forms.MenuItem MCr;
        private System.Windows.Forms.MenuItem Crp;
        private Panel CrPanel;
        private Button btApl;
        private Button btCancl;
        private Label label5;
        private ToolBarButton tbOpen;
        private ToolBarButton tbSave;
        private ToolBarButton tbAdd;
        private ToolBarButton tbDel;
        private ToolBarButton tbCut;
        private ToolBarButton tbCopy;
        private ToolBarButton tbPaste;
        private ToolBarButton tbSet;
        private ToolBarButton tbCrop;
        private ToolBarButton tbZoomOut;
        private ToolBarButton tbZoomIn;
        private ToolBarButton tbSite;
        private System.Windows.Forms.MenuItem menuIndex;
		#endregion
		
		/// <summary>
		/// Last folders used for projects and for pictures. Main reads them from wlp.cfg, the open
		/// and save dialogs start in them, and MainForm_Closed writes them back.
		/// </summary>
		public static string PicturePath;
		public static string ProjectsPath;

		/// <summary>
		/// selected array
		/// </summary>
		public ArrayList SelectedSlides;

		/// <summary>
		/// Bufer
		/// </summary>
		MemoryStream Buffer;

		/// <summary>
		/// Every edit sets this false, and CloseQuery reads it. The ProjName setter also reads it
		/// to choose the title, so a new empty project is started by setting it false, assigning
		/// ProjName, and then setting it true again.
		/// </summary>
		public bool ProjSaved=false;

		private IContainer components;
        /// <summary>
        /// Backing field of ProjName. An empty string means the project has no file yet, and Save
        /// then opens the Save As dialog instead.
        /// </summary>
        string pName;
        /// <summary>
        /// Number of selected slides whose Proportional is true. The Selected setter and
        /// cbPropor_Click keep it current, DelImageFunction resets it, and CheckProperties compares
        /// it with the selection size to choose the checkbox state.
        /// </summary>
        public int PropCount = 0;
        /// <summary>
        /// True while crop mode is on. A left press on a slide then starts a crop frame instead of
        /// selecting and dragging the slide.
        /// </summary>
        public bool CropFlag = false;
        /// <summary>
        /// Canvas point of the last right-click on empty canvas. The context menu's Paste and Add
        /// image use it as the drop point.
        /// </summary>
        Point wMD;
        /// <summary>
        /// Canvas size at 100% zoom, taken from the desktop working area in Load. CreateImage
        /// renders at this size whatever the current zoom is.
        /// </summary>
        public int TrueWidth;
        public int TrueHeight;

        /// <summary>
        /// Property "Scaling"
        /// set and get value of scaling.
        /// </summary>
        public int Scaling
        {
            get
            {
                return mScaling;
            }
            // Setting the zoom writes it into the zoom box with a percent sign and stores that
            // text in DefScal, so leaving the box later shows the new value. The setter does not
            // rescale anything; ScalingWallpaper does the scaling and then assigns this property.
            set
            {
                DefScal=ScalEdt.Text=value.ToString()+"%";
                mScaling = value;
            }
        }
        /// <summary>
        /// Zoom-box text put back when the box loses focus or holds a bad entry.
        /// </summary>
        string DefScal;
        /// <summary>
        /// Largest zoom, in steps of ten, that FitToSize found to fit the canvas inside DeskPanel.
        /// ScalingUp and the zoom box do not go above it.
        /// </summary>
        int MaxScal;
        /// <summary>
        /// Current zoom in percent. At 100, one canvas pixel is one desktop pixel.
        /// </summary>
        int mScaling;
        
        /// <summary>
        /// Property "ProjName"
        /// Если свойство стоит по умолчанию то параметры проекта не заданы
        /// Если свойство задано на запись то обновляет заголовк проекта
        /// </summary>
        public string ProjName
        {
            get
            {
                return pName;
            }
            set
            {
                // The title depends on ProjSaved at the moment of assignment, so callers set
                // ProjSaved true before assigning a real file name if the name is to appear.
                if (!ProjSaved) 
                    Text = "Noname - Wallpaper compositor";
                else
                    Text = Path.GetFileName(value) + " - Wallpaper compositor";
                pName = value; 
            }
        }

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}


		#region Windows Forms designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.NewProj = new System.Windows.Forms.MenuItem();
            this.OpP = new System.Windows.Forms.MenuItem();
            this.Soh = new System.Windows.Forms.MenuItem();
            this.SohA = new System.Windows.Forms.MenuItem();
            this.Simg = new System.Windows.Forms.MenuItem();
            this.Ext = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.MAddI = new System.Windows.Forms.MenuItem();
            this.MSelA = new System.Windows.Forms.MenuItem();
            this.MCpy = new System.Windows.Forms.MenuItem();
            this.MCt = new System.Windows.Forms.MenuItem();
            this.MPst = new System.Windows.Forms.MenuItem();
            this.MDlte = new System.Windows.Forms.MenuItem();
            this.MCr = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.ZoomB = new System.Windows.Forms.MenuItem();
            this.ZoomM = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.MBrToF = new System.Windows.Forms.MenuItem();
            this.MSenToB = new System.Windows.Forms.MenuItem();
            this.MOneF = new System.Windows.Forms.MenuItem();
            this.MOneB = new System.Windows.Forms.MenuItem();
            this.Hlp = new System.Windows.Forms.MenuItem();
            this.Abt = new System.Windows.Forms.MenuItem();
            this.menuIndex = new System.Windows.Forms.MenuItem();
            this.MainToolBar = new System.Windows.Forms.ToolBar();
            this.tbSite = new System.Windows.Forms.ToolBarButton();
            this.tbOpen = new System.Windows.Forms.ToolBarButton();
            this.tbSave = new System.Windows.Forms.ToolBarButton();
            this.tbAdd = new System.Windows.Forms.ToolBarButton();
            this.tbDel = new System.Windows.Forms.ToolBarButton();
            this.tbCut = new System.Windows.Forms.ToolBarButton();
            this.tbCopy = new System.Windows.Forms.ToolBarButton();
            this.tbPaste = new System.Windows.Forms.ToolBarButton();
            this.tbSet = new System.Windows.Forms.ToolBarButton();
            this.tbCrop = new System.Windows.Forms.ToolBarButton();
            this.tbZoomOut = new System.Windows.Forms.ToolBarButton();
            this.tbZoomIn = new System.Windows.Forms.ToolBarButton();
            this.ImageLst = new System.Windows.Forms.ImageList(this.components);
            this.OpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.SaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.GroupPanel = new System.Windows.Forms.Panel();
            this.DeskPanel = new System.Windows.Forms.Panel();
            this.Wallpaper = new System.Windows.Forms.Panel();
            this.PMenu = new System.Windows.Forms.ContextMenu();
            this.Crp = new System.Windows.Forms.MenuItem();
            this.AImage = new System.Windows.Forms.MenuItem();
            this.BrToF = new System.Windows.Forms.MenuItem();
            this.SenToB = new System.Windows.Forms.MenuItem();
            this.OneF = new System.Windows.Forms.MenuItem();
            this.OneB = new System.Windows.Forms.MenuItem();
            this.SelA = new System.Windows.Forms.MenuItem();
            this.Cpy = new System.Windows.Forms.MenuItem();
            this.Ct = new System.Windows.Forms.MenuItem();
            this.Pst = new System.Windows.Forms.MenuItem();
            this.Dlte = new System.Windows.Forms.MenuItem();
            this.ScalEdt = new System.Windows.Forms.TextBox();
            this.AnothColor = new System.Windows.Forms.ColorDialog();
            this.GroupCnt = new System.Windows.Forms.Panel();
            this.CrPanel = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.btCancl = new System.Windows.Forms.Button();
            this.btApl = new System.Windows.Forms.Button();
            this.PropPanel = new System.Windows.Forms.Panel();
            this.cbPropor = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbHeight = new System.Windows.Forms.TextBox();
            this.tbTop = new System.Windows.Forms.TextBox();
            this.tbWidth = new System.Windows.Forms.TextBox();
            this.tbLeft = new System.Windows.Forms.TextBox();
            this.btRight = new System.Windows.Forms.Button();
            this.btDown = new System.Windows.Forms.Button();
            this.btLeft = new System.Windows.Forms.Button();
            this.btUp = new System.Windows.Forms.Button();
            this.lbCol = new System.Windows.Forms.Label();
            this.ChCol = new System.Windows.Forms.Panel();
            this.SetBut = new System.Windows.Forms.Button();
            this.DrBut = new System.Windows.Forms.Button();
            this.ColorsLst = new System.Windows.Forms.ListView();
            this.GroupPanel.SuspendLayout();
            this.DeskPanel.SuspendLayout();
            this.GroupCnt.SuspendLayout();
            this.CrPanel.SuspendLayout();
            this.PropPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem3,
            this.menuItem2,
            this.menuItem4,
            this.Hlp});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.NewProj,
            this.OpP,
            this.Soh,
            this.SohA,
            this.Simg,
            this.Ext});
            this.menuItem1.Text = "File";
            // 
            // NewProj
            // 
            this.NewProj.Index = 0;
            this.NewProj.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.NewProj.Text = "New project";
            this.NewProj.Click += new System.EventHandler(this.NewProj_Click);
            // 
            // OpP
            // 
            this.OpP.Index = 1;
            this.OpP.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.OpP.Text = "Open project";
            this.OpP.Click += new System.EventHandler(this.OpP_Click);
            // 
            // Soh
            // 
            this.Soh.Index = 2;
            this.Soh.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.Soh.Text = "Save";
            this.Soh.Click += new System.EventHandler(this.Soh_Click);
            // 
            // SohA
            // 
            this.SohA.Index = 3;
            this.SohA.Shortcut = System.Windows.Forms.Shortcut.CtrlF12;
            this.SohA.Text = "Save as";
            this.SohA.Click += new System.EventHandler(this.SohA_Click);
            // 
            // Simg
            // 
            this.Simg.Index = 4;
            this.Simg.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
            this.Simg.Text = "Save as image";
            this.Simg.Click += new System.EventHandler(this.Simg_Click);
            // 
            // Ext
            // 
            this.Ext.Index = 5;
            this.Ext.Shortcut = System.Windows.Forms.Shortcut.AltF4;
            this.Ext.Text = "Exit";
            this.Ext.Click += new System.EventHandler(this.Ext_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MAddI,
            this.MSelA,
            this.MCpy,
            this.MCt,
            this.MPst,
            this.MDlte,
            this.MCr});
            this.menuItem3.Text = "Edit";
            // 
            // MAddI
            // 
            this.MAddI.Index = 0;
            this.MAddI.Shortcut = System.Windows.Forms.Shortcut.None;
            this.MAddI.ShowShortcut = false;
            this.MAddI.Text = "Add image";
            this.MAddI.Click += new System.EventHandler(this.MAddI_Click);
            // 
            // MSelA
            // 
            this.MSelA.Index = 1;
            this.MSelA.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.MSelA.ShowShortcut = false;
            this.MSelA.Text = "Select all     Ctrl+A";
            this.MSelA.Click += new System.EventHandler(this.MSelA_Click);
            // 
            // MCpy
            // 
            this.MCpy.Index = 2;
            this.MCpy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.MCpy.ShowShortcut = false;
            this.MCpy.Text = "Copy           Ctrl+C";
            this.MCpy.Click += new System.EventHandler(this.MCpy_Click);
            // 
            // MCt
            // 
            this.MCt.Index = 3;
            this.MCt.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.MCt.ShowShortcut = false;
            this.MCt.Text = "Cut              Ctrl+X";
            this.MCt.Click += new System.EventHandler(this.MCt_Click);
            // 
            // MPst
            // 
            this.MPst.Index = 4;
            this.MPst.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.MPst.ShowShortcut = false;
            this.MPst.Text = "Paste           Ctrl+V";
            this.MPst.Click += new System.EventHandler(this.MPst_Click);
            // 
            // MDlte
            // 
            this.MDlte.Index = 5;
            this.MDlte.ShowShortcut = false;
            this.MDlte.Text = "Delete          Del";
            this.MDlte.Click += new System.EventHandler(this.MDlte_Click);
            // 
            // MCr
            // 
            this.MCr.Index = 6;
            this.MCr.Text = "Crop";
            this.MCr.Click += new System.EventHandler(this.MCr_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ZoomB,
            this.ZoomM});
            this.menuItem2.Text = "View";
            // 
            // ZoomB
            // 
            this.ZoomB.Index = 0;
            this.ZoomB.Text = "Zoom In        +";
            this.ZoomB.Click += new System.EventHandler(this.ZoomB_Click);
            // 
            // ZoomM
            // 
            this.ZoomM.Index = 1;
            this.ZoomM.Text = "Zoom Out      -";
            this.ZoomM.Click += new System.EventHandler(this.ZoomM_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MBrToF,
            this.MSenToB,
            this.MOneF,
            this.MOneB});
            this.menuItem4.Text = "Order";
            // 
            // MBrToF
            // 
            this.MBrToF.Index = 0;
            this.MBrToF.Shortcut = System.Windows.Forms.Shortcut.ShiftF1;
            this.MBrToF.Text = "Bring to front";
            this.MBrToF.Click += new System.EventHandler(this.MBrToF_Click);
            // 
            // MSenToB
            // 
            this.MSenToB.Index = 1;
            this.MSenToB.Shortcut = System.Windows.Forms.Shortcut.ShiftF2;
            this.MSenToB.Text = "Send to back";
            this.MSenToB.Click += new System.EventHandler(this.MSenToB_Click);
            // 
            // MOneF
            // 
            this.MOneF.Index = 2;
            this.MOneF.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftZ;
            this.MOneF.Text = "One forward";
            this.MOneF.Click += new System.EventHandler(this.MOneF_Click);
            // 
            // MOneB
            // 
            this.MOneB.Index = 3;
            this.MOneB.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftX;
            this.MOneB.Text = "One backward";
            this.MOneB.Click += new System.EventHandler(this.MOneB_Click);
            // 
            // Hlp
            // 
            this.Hlp.Index = 4;
            this.Hlp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Abt,
            this.menuIndex});
            this.Hlp.Text = "Help";
            // 
            // Abt
            // 
            this.Abt.Index = 0;
            this.Abt.Text = "About";
            this.Abt.Click += new System.EventHandler(this.Abt_Click);
            // 
            // menuIndex
            // 
            this.menuIndex.Index = 1;
            this.menuIndex.Text = "Index";
            this.menuIndex.Click += new System.EventHandler(this.menuIndex_Click);
            // 
            // MainToolBar
            // 
            this.MainToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.MainToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbSite,
            this.tbOpen,
            this.tbSave,
            this.tbAdd,
            this.tbDel,
            this.tbCut,
            this.tbCopy,
            this.tbPaste,
            this.tbSet,
            this.tbCrop,
            this.tbZoomOut,
            this.tbZoomIn});
            this.MainToolBar.ButtonSize = new System.Drawing.Size(40, 40);
            this.MainToolBar.DropDownArrows = true;
            this.MainToolBar.ImageList = this.ImageLst;
            this.MainToolBar.Location = new System.Drawing.Point(0, 0);
            this.MainToolBar.Name = "MainToolBar";
            this.MainToolBar.ShowToolTips = true;
            this.MainToolBar.Size = new System.Drawing.Size(646, 44);
            this.MainToolBar.TabIndex = 1;
            this.MainToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.MainToolBar_ButtonClick);
            // 
            // tbSite
            // 
            this.tbSite.ImageIndex = 12;
            this.tbSite.Tag = "13";
            this.tbSite.ToolTipText = "Visit our site";
            // 
            // tbOpen
            // 
            this.tbOpen.ImageIndex = 0;
            this.tbOpen.Tag = "1";
            this.tbOpen.ToolTipText = "Open project";
            // 
            // tbSave
            // 
            this.tbSave.ImageIndex = 1;
            this.tbSave.Tag = "2";
            this.tbSave.ToolTipText = "Save project";
            // 
            // tbAdd
            // 
            this.tbAdd.ImageIndex = 3;
            this.tbAdd.Tag = "3";
            this.tbAdd.ToolTipText = "Add image";
            // 
            // tbDel
            // 
            this.tbDel.ImageIndex = 4;
            this.tbDel.Tag = "4";
            this.tbDel.ToolTipText = "Delete";
            // 
            // tbCut
            // 
            this.tbCut.ImageIndex = 6;
            this.tbCut.Tag = "6";
            this.tbCut.ToolTipText = "Cut";
            // 
            // tbCopy
            // 
            this.tbCopy.ImageIndex = 7;
            this.tbCopy.Tag = "7";
            this.tbCopy.ToolTipText = "Copy";
            // 
            // tbPaste
            // 
            this.tbPaste.ImageIndex = 8;
            this.tbPaste.Tag = "8";
            this.tbPaste.ToolTipText = "Paste";
            // 
            // tbSet
            // 
            this.tbSet.ImageIndex = 5;
            this.tbSet.Tag = "9";
            this.tbSet.ToolTipText = "Set wallpaper";
            // 
            // tbCrop
            // 
            this.tbCrop.ImageIndex = 11;
            this.tbCrop.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.tbCrop.Tag = "12";
            this.tbCrop.ToolTipText = "Crop";
            // 
            // tbZoomOut
            // 
            this.tbZoomOut.ImageIndex = 9;
            this.tbZoomOut.Tag = "10";
            this.tbZoomOut.ToolTipText = "Zoom Out";
            // 
            // tbZoomIn
            // 
            this.tbZoomIn.ImageIndex = 10;
            this.tbZoomIn.Tag = "11";
            this.tbZoomIn.ToolTipText = "Zoon In";
            // 
            // ImageLst
            // 
            this.ImageLst.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ImageLst.ImageSize = new System.Drawing.Size(32, 32);
            this.ImageLst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageLst.ImageStream")));
            this.ImageLst.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // GroupPanel
            // 
            this.GroupPanel.AutoScroll = true;
            this.GroupPanel.BackColor = System.Drawing.SystemColors.Control;
            this.GroupPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.GroupPanel.Controls.Add(this.DeskPanel);
            this.GroupPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.GroupPanel.Location = new System.Drawing.Point(0, 44);
            this.GroupPanel.Name = "GroupPanel";
            this.GroupPanel.Size = new System.Drawing.Size(152, 379);
            this.GroupPanel.TabIndex = 5;
            // 
            // DeskPanel
            // 
            this.DeskPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.DeskPanel.Controls.Add(this.Wallpaper);
            this.DeskPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeskPanel.Location = new System.Drawing.Point(0, 0);
            this.DeskPanel.Name = "DeskPanel";
            this.DeskPanel.Size = new System.Drawing.Size(148, 375);
            this.DeskPanel.TabIndex = 0;
            this.DeskPanel.Resize += new System.EventHandler(this.DeskPanel_Resize);
            // 
            // Wallpaper
            // 
            this.Wallpaper.BackColor = System.Drawing.Color.White;
            this.Wallpaper.ContextMenu = this.PMenu;
            this.Wallpaper.Location = new System.Drawing.Point(15, 15);
            this.Wallpaper.Name = "Wallpaper";
            this.Wallpaper.TabIndex = 1;
            this.Wallpaper.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Wallpaper_MouseDown);
            // 
            // PMenu
            // 
            this.PMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Crp,
            this.AImage,
            this.BrToF,
            this.SenToB,
            this.OneF,
            this.OneB,
            this.SelA,
            this.Cpy,
            this.Ct,
            this.Pst,
            this.Dlte});
            // 
            // Crp
            // 
            this.Crp.Index = 0;
            this.Crp.Text = "Crop";
            this.Crp.Visible = false;
            this.Crp.Click += new System.EventHandler(this.Crp_Click);
            // 
            // AImage
            // 
            this.AImage.Index = 1;
            this.AImage.Text = "Add image";
            this.AImage.Click += new System.EventHandler(this.AImage_Click);
            // 
            // BrToF
            // 
            this.BrToF.Index = 2;
            this.BrToF.Text = "Bring to front";
            this.BrToF.Click += new System.EventHandler(this.BrToF_Click);
            // 
            // SenToB
            // 
            this.SenToB.Index = 3;
            this.SenToB.Text = "Send to back";
            this.SenToB.Click += new System.EventHandler(this.SenToB_Click);
            // 
            // OneF
            // 
            this.OneF.Index = 4;
            this.OneF.Text = "One forward";
            this.OneF.Click += new System.EventHandler(this.OneF_Click);
            // 
            // OneB
            // 
            this.OneB.Index = 5;
            this.OneB.Text = "One backward";
            this.OneB.Click += new System.EventHandler(this.OneB_Click);
            // 
            // SelA
            // 
            this.SelA.Index = 6;
            this.SelA.Text = "Select all";
            this.SelA.Click += new System.EventHandler(this.SelA_Click);
            // 
            // Cpy
            // 
            this.Cpy.Index = 7;
            this.Cpy.Text = "Copy";
            this.Cpy.Click += new System.EventHandler(this.Cpy_Click);
            // 
            // Ct
            // 
            this.Ct.Index = 8;
            this.Ct.Text = "Cut";
            this.Ct.Click += new System.EventHandler(this.Ct_Click);
            // 
            // Pst
            // 
            this.Pst.Index = 9;
            this.Pst.Text = "Paste";
            this.Pst.Click += new System.EventHandler(this.Pst_Click);
            // 
            // Dlte
            // 
            this.Dlte.Index = 10;
            this.Dlte.Text = "Delete";
            this.Dlte.Click += new System.EventHandler(this.Dlte_Click);
            // 
            // ScalEdt
            // 
            this.ScalEdt.Location = new System.Drawing.Point(472, 16);
            this.ScalEdt.Name = "ScalEdt";
            this.ScalEdt.Size = new System.Drawing.Size(56, 20);
            this.ScalEdt.TabIndex = 6;
            this.ScalEdt.Text = "100%";
            this.ScalEdt.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ScalEdt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScalEdt_KeyDown);
            this.ScalEdt.Leave += new System.EventHandler(this.ScalEdt_Leave);
            this.ScalEdt.Enter += new System.EventHandler(this.ScalEdt_Enter);
            // 
            // AnothColor
            // 
            this.AnothColor.AnyColor = true;
            this.AnothColor.FullOpen = true;
            // 
            // GroupCnt
            // 
            this.GroupCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.GroupCnt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.GroupCnt.Controls.Add(this.CrPanel);
            this.GroupCnt.Controls.Add(this.PropPanel);
            this.GroupCnt.Controls.Add(this.btRight);
            this.GroupCnt.Controls.Add(this.btDown);
            this.GroupCnt.Controls.Add(this.btLeft);
            this.GroupCnt.Controls.Add(this.btUp);
            this.GroupCnt.Controls.Add(this.lbCol);
            this.GroupCnt.Controls.Add(this.ChCol);
            this.GroupCnt.Controls.Add(this.SetBut);
            this.GroupCnt.Controls.Add(this.DrBut);
            this.GroupCnt.Controls.Add(this.ColorsLst);
            this.GroupCnt.Location = new System.Drawing.Point(168, -136);
            this.GroupCnt.Name = "GroupCnt";
            this.GroupCnt.Size = new System.Drawing.Size(160, 665);
            this.GroupCnt.TabIndex = 12;
            // 
            // CrPanel
            // 
            this.CrPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CrPanel.Controls.Add(this.label5);
            this.CrPanel.Controls.Add(this.btCancl);
            this.CrPanel.Controls.Add(this.btApl);
            this.CrPanel.Enabled = false;
            this.CrPanel.Location = new System.Drawing.Point(8, 328);
            this.CrPanel.Name = "CrPanel";
            this.CrPanel.Size = new System.Drawing.Size(136, 72);
            this.CrPanel.TabIndex = 22;
            this.CrPanel.Visible = false;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(120, 16);
            this.label5.TabIndex = 2;
            this.label5.Text = "Croping:";
            // 
            // btCancl
            // 
            this.btCancl.Location = new System.Drawing.Point(72, 32);
            this.btCancl.Name = "btCancl";
            this.btCancl.Size = new System.Drawing.Size(56, 32);
            this.btCancl.TabIndex = 1;
            this.btCancl.Text = "Cancel";
            this.btCancl.Click += new System.EventHandler(this.btCancl_Click);
            // 
            // btApl
            // 
            this.btApl.Location = new System.Drawing.Point(8, 32);
            this.btApl.Name = "btApl";
            this.btApl.Size = new System.Drawing.Size(56, 32);
            this.btApl.TabIndex = 0;
            this.btApl.Text = "Apply";
            this.btApl.Click += new System.EventHandler(this.btApl_Click);
            // 
            // PropPanel
            // 
            this.PropPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PropPanel.Controls.Add(this.cbPropor);
            this.PropPanel.Controls.Add(this.label4);
            this.PropPanel.Controls.Add(this.label3);
            this.PropPanel.Controls.Add(this.label2);
            this.PropPanel.Controls.Add(this.label1);
            this.PropPanel.Controls.Add(this.tbHeight);
            this.PropPanel.Controls.Add(this.tbTop);
            this.PropPanel.Controls.Add(this.tbWidth);
            this.PropPanel.Controls.Add(this.tbLeft);
            this.PropPanel.Enabled = false;
            this.PropPanel.Location = new System.Drawing.Point(8, 328);
            this.PropPanel.Name = "PropPanel";
            this.PropPanel.Size = new System.Drawing.Size(136, 120);
            this.PropPanel.TabIndex = 21;
            // 
            // cbPropor
            // 
            this.cbPropor.Checked = true;
            this.cbPropor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPropor.Location = new System.Drawing.Point(8, 88);
            this.cbPropor.Name = "cbPropor";
            this.cbPropor.Size = new System.Drawing.Size(112, 24);
            this.cbPropor.TabIndex = 8;
            this.cbPropor.Text = "Save proportions";
            this.cbPropor.Click += new System.EventHandler(this.cbPropor_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(72, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Height";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 16);
            this.label3.TabIndex = 6;
            this.label3.Text = "Top";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(72, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 5;
            this.label2.Text = "Width";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Left";
            // 
            // tbHeight
            // 
            this.tbHeight.Location = new System.Drawing.Point(72, 64);
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Size = new System.Drawing.Size(56, 20);
            this.tbHeight.TabIndex = 3;
            this.tbHeight.Text = "";
            this.tbHeight.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropKeyDown);
            this.tbHeight.Leave += new System.EventHandler(this.PropEdtLeave);
            this.tbHeight.Enter += new System.EventHandler(this.PropEdtEnter);
            // 
            // tbTop
            // 
            this.tbTop.Location = new System.Drawing.Point(8, 64);
            this.tbTop.Name = "tbTop";
            this.tbTop.Size = new System.Drawing.Size(56, 20);
            this.tbTop.TabIndex = 2;
            this.tbTop.Text = "";
            this.tbTop.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropKeyDown);
            this.tbTop.Leave += new System.EventHandler(this.PropEdtLeave);
            this.tbTop.Enter += new System.EventHandler(this.PropEdtEnter);
            // 
            // tbWidth
            // 
            this.tbWidth.Location = new System.Drawing.Point(72, 24);
            this.tbWidth.Name = "tbWidth";
            this.tbWidth.Size = new System.Drawing.Size(56, 20);
            this.tbWidth.TabIndex = 1;
            this.tbWidth.Text = "";
            this.tbWidth.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropKeyDown);
            this.tbWidth.Leave += new System.EventHandler(this.PropEdtLeave);
            this.tbWidth.Enter += new System.EventHandler(this.PropEdtEnter);
            // 
            // tbLeft
            // 
            this.tbLeft.Location = new System.Drawing.Point(8, 24);
            this.tbLeft.Name = "tbLeft";
            this.tbLeft.Size = new System.Drawing.Size(56, 20);
            this.tbLeft.TabIndex = 0;
            this.tbLeft.Text = "";
            this.tbLeft.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropKeyDown);
            this.tbLeft.Leave += new System.EventHandler(this.PropEdtLeave);
            this.tbLeft.Enter += new System.EventHandler(this.PropEdtEnter);
            // 
            // btRight
            // 
            this.btRight.Image = ((System.Drawing.Image)(resources.GetObject("btRight.Image")));
            this.btRight.Location = new System.Drawing.Point(96, 496);
            this.btRight.Name = "btRight";
            this.btRight.Size = new System.Drawing.Size(32, 32);
            this.btRight.TabIndex = 20;
            this.btRight.Click += new System.EventHandler(this.btRight_Click);
            // 
            // btDown
            // 
            this.btDown.Image = ((System.Drawing.Image)(resources.GetObject("btDown.Image")));
            this.btDown.Location = new System.Drawing.Point(64, 528);
            this.btDown.Name = "btDown";
            this.btDown.Size = new System.Drawing.Size(32, 32);
            this.btDown.TabIndex = 19;
            this.btDown.Click += new System.EventHandler(this.btDown_Click);
            // 
            // btLeft
            // 
            this.btLeft.Image = ((System.Drawing.Image)(resources.GetObject("btLeft.Image")));
            this.btLeft.Location = new System.Drawing.Point(32, 496);
            this.btLeft.Name = "btLeft";
            this.btLeft.Size = new System.Drawing.Size(32, 32);
            this.btLeft.TabIndex = 18;
            this.btLeft.Click += new System.EventHandler(this.btLeft_Click);
            // 
            // btUp
            // 
            this.btUp.Image = ((System.Drawing.Image)(resources.GetObject("btUp.Image")));
            this.btUp.Location = new System.Drawing.Point(64, 464);
            this.btUp.Name = "btUp";
            this.btUp.Size = new System.Drawing.Size(32, 32);
            this.btUp.TabIndex = 17;
            this.btUp.Click += new System.EventHandler(this.btUp_Click);
            // 
            // lbCol
            // 
            this.lbCol.Location = new System.Drawing.Point(0, 4);
            this.lbCol.Name = "lbCol";
            this.lbCol.Size = new System.Drawing.Size(144, 16);
            this.lbCol.TabIndex = 16;
            this.lbCol.Text = "Wallpaper back color:";
            // 
            // ChCol
            // 
            this.ChCol.BackColor = System.Drawing.Color.White;
            this.ChCol.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ChCol.Location = new System.Drawing.Point(8, 288);
            this.ChCol.Name = "ChCol";
            this.ChCol.Size = new System.Drawing.Size(136, 32);
            this.ChCol.TabIndex = 15;
            // 
            // SetBut
            // 
            this.SetBut.Location = new System.Drawing.Point(8, 248);
            this.SetBut.Name = "SetBut";
            this.SetBut.Size = new System.Drawing.Size(64, 32);
            this.SetBut.TabIndex = 14;
            this.SetBut.Text = "Set";
            this.SetBut.Click += new System.EventHandler(this.SetBut_Click);
            // 
            // DrBut
            // 
            this.DrBut.Location = new System.Drawing.Point(80, 248);
            this.DrBut.Name = "DrBut";
            this.DrBut.Size = new System.Drawing.Size(64, 32);
            this.DrBut.TabIndex = 13;
            this.DrBut.Text = "Another";
            this.DrBut.Click += new System.EventHandler(this.DrBut_Click);
            // 
            // ColorsLst
            // 
            this.ColorsLst.Location = new System.Drawing.Point(5, 24);
            this.ColorsLst.Name = "ColorsLst";
            this.ColorsLst.Size = new System.Drawing.Size(144, 216);
            this.ColorsLst.TabIndex = 12;
            this.ColorsLst.View = System.Windows.Forms.View.SmallIcon;
            this.ColorsLst.Click += new System.EventHandler(this.ColorsLst_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(646, 423);
            this.Controls.Add(this.ScalEdt);
            this.Controls.Add(this.GroupPanel);
            this.Controls.Add(this.MainToolBar);
            this.Controls.Add(this.GroupCnt);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Wallpaper compositor";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.GroupPanel.ResumeLayout(false);
            this.DeskPanel.ResumeLayout(false);
            this.GroupCnt.ResumeLayout(false);
            this.CrPanel.ResumeLayout(false);
            this.PropPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		

		#region Прототипы системных функций

		/// <summary>
		/// Win32 call that ImageToScreen uses to pass a bitmap path to the system.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool SystemParametersInfoA(uint act, uint uiPrm, string pvPrm, uint WinIni);

		/// <summary>
		/// Shell call that GoToSite uses to open an address with the "open" verb.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("shell32.dll")]
		private static extern IntPtr ShellExecuteA(IntPtr hwnd,string lpOperation,string lpFile,
			string pParameters,string lpDirectory,int nShowCmd);

		/// <summary>
		/// Вызывает сайт
		/// </summary>
		public static void GoToSite(IntPtr hwnd)
		{
			ShellExecuteA(hwnd,"open","http:\\\\www.desktop-images.example",null,null,0);
		}
		#endregion

		#region Функции главной формы

		/// <summary>
		/// The main entry point for the application
		/// </summary>
		[STAThread]
		static void Main() 
		{
			StreamReader sr=null;
			// The About and closing dialogs are built once, before the main form, and every later
			// showing reuses them.
			AbDialog=new AbForm();
			ClForm=new CloseForm();
			string cfgPath=AppDomain.CurrentDomain.BaseDirectory+"wlp.cfg";
			// wlp.cfg sits next to the executable and holds two lines: the projects folder, then
			// the pictures folder, in the order MainForm_Closed writes them. If the file is
			// missing, both paths stay null.
			if(File.Exists(cfgPath))
			{
				sr=File.OpenText(cfgPath);
				ProjectsPath=sr.ReadLine();
				PicturePath=sr.ReadLine();
				sr.Close();
			}
			Application.Run(new MainForm());
		}
		/// <summary>
		/// Применяет текущее изображение к рабочему столу
		/// </summary>
		public void ImageToScreen()
		{
			// Renders the composition at full desktop size and writes it as a BMP next to the
			// executable, replacing any earlier copy. The in-memory image is disposed, and only
			// the saved file's path is passed to SystemParametersInfoA.
			Image img=CreateImage();
			string tmpName=AppDomain.CurrentDomain.BaseDirectory+"WLC image.bmp";
			img.Save(tmpName,System.Drawing.Imaging.ImageFormat.Bmp);
			img.Dispose();
			SystemParametersInfoA(20,0,tmpName,3);
		}
		/// <summary>
		/// Создает новый проект
		/// </summary>
		public void NewFunction()
		{
			// If the user cancels the unsaved-changes prompt, the current project is left as it
			// is.
			if(CloseQuery()==DialogResult.Cancel)return;
			// The canvas is emptied by selecting every slide and deleting the selection.
			// CheckProperties then clears and disables the property fields.
			SelectAll();
			DelImageFunction();
			CheckProperties();
			SetWallpaperColor(Color.White);
			// Clearing ProjSaved before the name is assigned makes the title show Noname. Setting
			// it true afterwards lets an untouched new project close without a prompt.
			ProjSaved=false;
			ProjName="";
			ProjSaved=true;
		}
		/// <summary>
		/// Открывает проект
		/// </summary>
		public void OpenFunction()
		{
			if(CloseQuery()==DialogResult.Cancel) return;
			// The canvas is emptied before the file dialog opens, so a cancelled open still leaves
			// a blank project.
			SelectAll();
			DelImageFunction();
			CheckProperties();
			SetWallpaperColor(Color.White);
			OpenDialog.InitialDirectory=ProjectsPath;
			OpenDialog.Filter="Wallpaper project(*.wpj)|*.wpj";
			if(OpenDialog.ShowDialog(this)==DialogResult.OK)
			{
				// ProjSaved is set first so that the ProjName setter puts the file name in the
				// title.
				ProjSaved=true;
				ProjName=OpenDialog.FileName;
				FileStream st=new FileStream(OpenDialog.FileName,FileMode.Open);
				BinaryFormatter bf=new BinaryFormatter();
				bf.Binder=new ProjectBinder();
				// File layout is zoom percent, background colour, then one record per slide. The
				// binder limits which types may appear.
				// A file that does not read to its end, or holds other types, leaves a new empty
				// project, as a cancelled dialog does.
				int fScal=Scaling;
				// fScal starts at the current zoom. If reading fails before the stored zoom is
				// read, the rescale in finally then has a factor of one.
				try
				{
					fScal=(int)bf.Deserialize(st);
					// The canvas is hidden and scaled to the zoom stored in the file, so slides
					// are placed at the coordinates they were saved with. Finally scales
					// everything back by the inverse factor, and the new slides move with it.
					// Example: a file saved at 50% opened at 80% shrinks the canvas by 0.625,
					// places the slides at their 50% positions, then grows everything by 1.6.
					Wallpaper.Visible=false;
					Wallpaper.Scale((float)fScal/(float)Scaling);
					SetWallpaperColor((Color)bf.Deserialize(st));
					// Records are read until the stream ends, each one being image, left, top,
					// width, height, then the proportional flag, in the order Save writes them.
					// Each slide is added to the end of the canvas's controls, which keeps the
					// saved front-to-back order.
					while(st.Position<st.Length)
					{
						Slide tmp=new Slide(Wallpaper,
							(Image)bf.Deserialize(st),
							(int)bf.Deserialize(st),
							(int)bf.Deserialize(st),
							(int)bf.Deserialize(st),
							(int)bf.Deserialize(st));
						// Predok must be assigned before Proportional, because the Proportional
						// setter calls back into the form through it.
						tmp.Predok=this;
						// Setting true also refits the slide to its image's aspect ratio and, if
						// needed, shrinks it to fit the canvas.
						tmp.Proportional=(bool)bf.Deserialize(st);
						tmp.ContextMenu=PMenu;
					}
					ProjectsPath=Path.GetDirectoryName(OpenDialog.FileName);
				}
				catch(Exception)
				{
					MessageBox.Show(this,"Incorrect project file.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					// The project was marked saved before reading began, so NewFunction removes
					// any partly loaded slides without asking.
					NewFunction();
				}
				finally
				{
					Wallpaper.Scale((float)Scaling/(float)fScal);
					Wallpaper.Visible=true;
					st.Close();
				}
			}
			else
			{
				// A cancelled dialog gets the same title reset as NewFunction.
				ProjSaved=false;
				ProjName="";
				ProjSaved=true;
			}
		}
		/// <summary>
		/// Saves the presentation on disk, the specified full path
		/// </summary>
		public void Save(string fn)
		{
			// An unnamed project goes to the Save As dialog, which names it and then calls back
			// into Save with the chosen path.
			if(ProjName=="")
			{
				SaveFunction();
				return;
			}
			// FileMode.Create overwrites an existing file. Slides are written in the canvas's
			// child order, front-most first, and their coordinates are at the current zoom, so the
			// zoom is written first to let OpenFunction undo it.
			FileStream st=new FileStream(fn,FileMode.Create);
			BinaryFormatter bf=new BinaryFormatter();
			bf.Serialize(st,Scaling);
			bf.Serialize(st,Wallpaper.BackColor);
			foreach (Slide slide in Wallpaper.Controls)
			{
				bf.Serialize(st,slide.Image);
				bf.Serialize(st,slide.Left);
				bf.Serialize(st,slide.Top);
				bf.Serialize(st,slide.Width);
				bf.Serialize(st,slide.Height);
				bf.Serialize(st,slide.Proportional);
			}
			ProjSaved=true;
			ProjectsPath=Path.GetDirectoryName(fn);
			st.Close();
		}
		/// <summary>
		/// Сохраняет проект в файл
		/// </summary>
		public void SaveFunction()
		{
			// Clearing the selection hides every slide's handles and empties the property fields
			// before the dialog opens.
			UnselectAll();
			SaveDialog.InitialDirectory=ProjectsPath;
			SaveDialog.Filter="Wallpaper project(*.wpj)|*.wpj";
			if(SaveDialog.ShowDialog(this)==DialogResult.OK)
			{
				// ProjSaved is set before ProjName so the title shows the new file name, and Save
				// then writes under that name.
				ProjSaved=true;
				ProjName=SaveDialog.FileName;
				Save(SaveDialog.FileName);
			}
		}


		/// <summary>
		/// Creates presentation image
		/// </summary>
		private Image CreateImage()
		{
			// The bitmap takes its resolution from the canvas's screen graphics. Its size is the
			// 100% desktop size, not the zoomed canvas size.
			Graphics wndG=Wallpaper.CreateGraphics();
			Bitmap tmpBmp=new Bitmap(TrueWidth,TrueHeight,wndG);
			wndG.Dispose();
			Graphics tmpG=Graphics.FromImage(tmpBmp);
			SolidBrush tmpBrush=new SolidBrush(Wallpaper.BackColor);
			tmpG.FillRectangle(tmpBrush,0,0,TrueWidth,TrueHeight);
			tmpBrush.Dispose();
			// Child index 0 is the front-most control, so drawing from the last index down paints
			// from back to front and lets front slides cover the ones behind.
			for(int i=Wallpaper.Controls.Count-1;i>=0;i--)
			{
				// Each bound is converted from canvas pixels to desktop pixels with integer
				// arithmetic before the float cast. Example at 30%: a Left of 100 becomes
				// 100*100/30 = 333, and the fraction is dropped.
				tmpG.DrawImage((Wallpaper.Controls[i] as Slide).Image,
					(float)((Wallpaper.Controls[i] as Slide).Left*100/Scaling),
					(float)((Wallpaper.Controls[i] as Slide).Top*100/Scaling),
					(float)((Wallpaper.Controls[i] as Slide).Width*100/Scaling),
					(float)((Wallpaper.Controls[i] as Slide).Height*100/Scaling));
			}
			tmpG.Dispose();
			return tmpBmp;
		}
		/// <summary>
		/// Saves the image of the desktop on disk
		/// </summary>
		public void SaveImage()
		{
			UnselectAll();
			SaveDialog.InitialDirectory=PicturePath;
			SaveDialog.Filter="Windows bitmap(*.bmp)|*.bmp|JPEG files(*.jpg)|*.jpg|CompuServe GIF(*.gif)|*.gif|Portable Network Graphics(*.png)|*.png|Windows Metafile(*.wmf)|*.wmf|Windows Enhanced Metafile(*.emf)|*.emf|Tag Image File Format(*.tiff,*.tif)|*.tif";
			if(SaveDialog.ShowDialog(this)==DialogResult.OK)
			{
				Image img=CreateImage();
				// FilterIndex counts from 1 and follows the order of the filter string, so 1 is
				// BMP and 7 is TIFF. An index outside 1 to 7 writes nothing.
				switch(SaveDialog.FilterIndex)
				{
					case 1:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Bmp); break;
					case 2:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Jpeg); break;
					case 3:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Gif); break;
					case 4:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Png); break;
					case 5:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Wmf); break;
					case 6:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Emf); break;
					case 7:	img.Save(SaveDialog.FileName,System.Drawing.Imaging.ImageFormat.Tiff); break;
				}
				img.Dispose();
				// The chosen folder becomes PicturePath, which AddImageFunction's dialog also
				// starts in.
				PicturePath=Path.GetDirectoryName(SaveDialog.FileName);
			}
		}
		/// <summary>
		/// Adds the image to the presentation
		/// </summary>
		public void AddImageFunction(Point p)
		{
			UnselectAll();
			OpenDialog.InitialDirectory=PicturePath;
			OpenDialog.Filter="All image file(*.bmp,*.jpeg,*.jpg,*.gif,*.png,*.wmf,*.emf,*.tiff,*.tif)|*.bmp;*.jpeg;*.jpg;*.gif;*.png;*.wmf;*.emf;*.tiff;*.tif";
			if(OpenDialog.ShowDialog(this)==DialogResult.OK)
			{
				// The slide starts at the image's own pixel size, placed at p. That point is the
				// right-click point when called from the context menu and the origin when called
				// from the toolbar or Edit menu.
				Slide tmpSlide=new Slide(Wallpaper,Image.FromFile(OpenDialog.FileName),p.X,p.Y);//создаем новый слайд
				// Scaling by zoom/100 shows the picture at its true desktop size. Example: an
				// 800×600 image at 50% zoom becomes 400×300 on the canvas.
				tmpSlide.Scale((float)Scaling/100);
				// Scale also moves the slide, so it is put back at the point.
				tmpSlide.Left=p.X;tmpSlide.Top=p.Y;
				// A picture still larger than the canvas is shrunk to fit, keeping its aspect
				// ratio.
				FitToScreen(tmpSlide);
				tmpSlide.Predok=this;//указываем на родителя
				tmpSlide.ContextMenu=PMenu; //даем pop-up меню
				ProjSaved=false;
				PicturePath=Path.GetDirectoryName(OpenDialog.FileName);
			}
		}
		/// <summary>
		/// Moves a selected image to the beginning
		/// </summary>
		public void ToBegin()
		{
			// Only the first entry of SelectedSlides moves. That entry is the earliest-selected
			// slide still in the selection. With nothing selected, nothing changes.
			if(SelectedSlides.Count!=0)
			{
				(SelectedSlides[0] as Slide).BringToFront();
				ProjSaved=false;
			}
		}
		/// <summary>
		/// Moves a selected image to end
		/// </summary>
		public void ToEnd()
		{
			if(SelectedSlides.Count!=0)
			{
				(SelectedSlides[0] as Slide).SendToBack();
				ProjSaved=false;
			}
		}
		/// <summary>
		/// Moves the selected image back to one position
		/// </summary>
		public void OneBack()
		{
			if(SelectedSlides.Count!=0)
			{
				// A higher child index is further back, so adding one moves the slide one step
				// behind its neighbour.
				int tmpPos=Wallpaper.Controls.GetChildIndex(SelectedSlides[0] as Slide);
				Wallpaper.Controls.SetChildIndex(SelectedSlides[0] as Slide,tmpPos+1);
				ProjSaved=false;
			}
		}
		/// <summary>
		/// Moves the selected image one position forward at
		/// </summary>
		public void OneForward()
		{
			if(SelectedSlides.Count!=0)
			{
				int tmpPos=Wallpaper.Controls.GetChildIndex(SelectedSlides[0] as Slide);
				// Index 0 is already the front, so nothing moves there and the saved flag is left
				// alone.
				if(tmpPos>0)
				{
					Wallpaper.Controls.SetChildIndex(SelectedSlides[0] as Slide,tmpPos-1);
					ProjSaved=false;
				}
			}
		}
		/// <summary>
		/// Проверяет свойства (X-, Y- координаты и ширину, высоту, а также сохранение пропорций) текущего выделенного изображения
		/// и выставляет в соответствии со свойствами значения, выделяет цветом CheckBox)
		/// </summary>
		public void CheckProperties()
		{
			// With no selection, the fields are blanked, the checkbox is cleared, and the panel is
			// disabled.
			if (SelectedSlides.Count==0)
			{
				cbPropor.CheckState=CheckState.Unchecked;
				tbLeft.Text="";tbWidth.Text="";tbTop.Text="";tbHeight.Text="";
                PropPanel.Enabled = false;
				return;
			}
			// With exactly one slide selected, the fields show its position and size in canvas
			// pixels at the current zoom and can be edited.
			if (SelectedSlides.Count==1)
			{
                PropPanel.Enabled = true;
				if((SelectedSlides[0] as Slide).Proportional)cbPropor.CheckState=CheckState.Checked;
				else cbPropor.CheckState=CheckState.Unchecked;
				tbLeft.Text=(SelectedSlides[0] as Slide).Left.ToString();
				tbLeft.Enabled=true;
				tbWidth.Text=(SelectedSlides[0] as Slide).Width.ToString();
				tbWidth.Enabled=true;
				tbTop.Text=(SelectedSlides[0] as Slide).Top.ToString();
				tbTop.Enabled=true;
				tbHeight.Text=(SelectedSlides[0] as Slide).Height.ToString();
				tbHeight.Enabled=true;
				return;
			}
			// With several slides selected, the position and size fields are blanked and disabled.
			// The checkbox is Checked when all are proportional, Indeterminate when some are, and
			// Unchecked when none are. Example: three selected with PropCount 2 gives
			// Indeterminate.
			PropPanel.Enabled = true;
			tbLeft.Text="";
			tbLeft.Enabled=false;
			tbWidth.Text="";
			tbWidth.Enabled=false;
			tbTop.Text="";
			tbTop.Enabled=false;
			tbHeight.Text="";
			tbHeight.Enabled=false;
			if(PropCount==SelectedSlides.Count)cbPropor.CheckState=CheckState.Checked;
			else if(PropCount!=SelectedSlides.Count && PropCount!=0)cbPropor.CheckState=CheckState.Indeterminate;
			else cbPropor.CheckState=CheckState.Unchecked;
			return;
		}
		/// <summary>
		/// Обновляет информацию о выделении изображения
		/// </summary>
		public void UpdateProp()
		{
			// The fields refresh only when exactly one slide is selected. With a group, they stay
			// blank as CheckProperties left them.
			if(SelectedSlides.Count==1)
			{
				tbLeft.Text=(SelectedSlides[0] as Slide).Left.ToString();
				tbWidth.Text=(SelectedSlides[0] as Slide).Width.ToString();
				tbTop.Text=(SelectedSlides[0] as Slide).Top.ToString();
				tbHeight.Text=(SelectedSlides[0] as Slide).Height.ToString();
			}
		}

		/// <summary>
		/// Выделяет все изображения на рабочем столе
		/// </summary>
		public void SelectAll()
		{
			// Each assignment goes through the Selected setter, which appends the slide to
			// SelectedSlides, adjusts PropCount and refreshes the panel. The resulting list order
			// follows canvas order.
			foreach (Slide slide in Wallpaper.Controls)
			{
				slide.Selected=true;
			}
		}
		/// <summary>
		/// Отменяет выделения всех изображений
		/// </summary>
		public void UnselectAll()
		{
			// The loop runs over the canvas rather than SelectedSlides, because the setter removes
			// each slide from that list.
			foreach(Slide slide in Wallpaper.Controls)
			{
				slide.Selected=false;
			}
		}
		/// <summary>
		/// Копирует изображение в буфер
		/// </summary>
		public void CopyImageFunction()
		{
			// Each copy starts a fresh stream holding the zoom, then the image, width, height and
			// proportional flag of each selected slide. Positions are not kept, so a paste stacks
			// every slide at the drop point. With nothing selected, only the zoom is written and a
			// paste adds nothing.
			BinaryFormatter bf=new BinaryFormatter();
			Buffer=new MemoryStream();
			bf.Serialize(Buffer,Scaling);
			foreach (Slide slide in SelectedSlides)
			{
				bf.Serialize(Buffer,slide.Image);
				bf.Serialize(Buffer,slide.Width);
				bf.Serialize(Buffer,slide.Height);
				bf.Serialize(Buffer,slide.Proportional);
			}
		}
		/// <summary>
		/// Вырезает изображение в буфер
		/// </summary>
		public void CutImageFunction()
		{
			// Copy has to run first, because DelImageFunction empties SelectedSlides.
			CopyImageFunction();
			DelImageFunction();
		}
		/// <summary>
		/// Вставляет изображение из буфера
		/// </summary>
		public void PasteImageFunction(Point pos)
		{
			// Position 0 means nothing has been copied since Load. After a copy or a paste the
			// position is at the end, so the stream is rewound and the same contents can be pasted
			// again.
			if(Buffer.Position==0)return;
			Buffer.Seek(0,SeekOrigin.Begin);
			BinaryFormatter bf=new BinaryFormatter();
			int fScal=(int)bf.Deserialize(Buffer);
			while(Buffer.Position<Buffer.Length)
			{
				Slide tmpSlide=new Slide(Wallpaper,(Image)bf.Deserialize(Buffer),pos.X,pos.Y,(int)bf.Deserialize(Buffer),(int)bf.Deserialize(Buffer));
				// Predok is set before Proportional because that setter calls back into the form.
				tmpSlide.Predok=this;
				tmpSlide.Proportional=(bool)bf.Deserialize(Buffer);
				// Sizes are rescaled from the zoom at copy time to the current zoom, and the
				// position is set again afterwards because Scale also moves the slide. Example: a
				// 400×300 slide copied at 100% and pasted at 50% becomes 200×150 at pos.
				tmpSlide.Scale((float)Scaling/(float)fScal);
				tmpSlide.Left=pos.X;tmpSlide.Top=pos.Y;
				tmpSlide.ContextMenu=PMenu;
				ProjSaved=false;
			}
		}
		/// <summary>
		/// Удаляет изображение
		/// </summary>
		public void DelImageFunction()
		{
			// Delete disposes each slide, which takes it off the canvas. This does not go through
			// the Selected setter, so the list and PropCount are reset by hand afterwards.
			foreach(Slide slide in SelectedSlides)
			{
				slide.Delete();
				ProjSaved=false;
			}
			PropCount=0;
			SelectedSlides.Clear();
		}
		/// <summary>
		/// scales the presentation in accordance with the specified percentage
		/// </summary>
		public void ScalingWallpaper(int percent)
		{
			// SelectedSlides is null until Load creates it, hence the checks.
			if(SelectedSlides!=null)
			{
				foreach (Slide slide in SelectedSlides)
				{
					// Handles are hidden during Control.Scale, which also scales child controls.
					// ShowSpliters afterwards restores their 6-pixel thickness and puts the corner
					// handles back at the corners.
					slide.HideSpliters();
				}
			}
			// The factor is the new zoom over the old one. Example: going from 100% to 50% scales
			// the canvas and every slide by 0.5.
			Wallpaper.Scale((float)percent/(float)Scaling);
			if(SelectedSlides!=null)
			{
				foreach (Slide slide in SelectedSlides)
				{
					slide.ShowSpliters();
				}
			}
			// Scaling is assigned last because the factor above needs the old value.
			Scaling=percent;
		}
		/// <summary>
		/// Увеличивает рабочий стол
		/// </summary>
		public void ScalingUp()
		{
			// The zoom is first floored to a multiple of ten, then raised by ten while below
			// MaxScal. Example: 47% becomes 50%. At exactly MaxScal it is reapplied unchanged, and
			// when the floored value is above MaxScal nothing happens.
			int tmpScal=(Scaling/10)*10;
			if(tmpScal<MaxScal)
			{
				ScalingWallpaper(tmpScal+10);
			}
			else if(tmpScal==MaxScal)
			{
				ScalingWallpaper(MaxScal);
			}
		}
		/// <summary>
		/// Уменьшает рабочий стол
		/// </summary>
		public void ScalingDown()
		{
			// Uses the same flooring, stepping down by ten with 20% as the lowest zoom. Example:
			// 25% floors to 20 and becomes 20%, and 20% stays at 20%.
			int tmpScal=(Scaling/10)*10;
			if(tmpScal>20)
			{
				ScalingWallpaper(tmpScal-10);
			}
			else if(tmpScal==20)
			{
				ScalingWallpaper(20);
			}
		}
		/// <summary>
		/// Перед закрытием рабочего стола запрашивает сохранять изменения или нет.
		/// возвращает DialogResult.Cancel если нужно отменить закрытие и DialogResult.No если закрывать нужно.
		/// </summary>
		public DialogResult CloseQuery()
		{
			// Returns Cancel when the user cancels, or answers Yes and then cancels the file dialog
			// of an unnamed project. Yes (after saving), No and an already saved project all
			// return No.
			if(!ProjSaved)
			{
				// Yes saves under the current name, or through the Save As dialog when the project
				// has no name yet.
				DialogResult res=MessageBox.Show(this,"Project not saved. Save project?","Information",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				if(res==DialogResult.Yes)
					Save(ProjName);
				else if(res==DialogResult.Cancel)
					return DialogResult.Cancel;
				else return DialogResult.No;
			}
			return ProjSaved?DialogResult.No:DialogResult.Cancel;
		}
		/// <summary>
		/// Fills the colour list with one 14-pixel swatch for each KnownColor value from AliceBlue
		/// through YellowGreen. Item j uses image j, so items and images must be added in step.
		/// </summary>
		private void SetColorsList(ref ListView Lst)
		{
			Color tc;Bitmap tmpBmp;
			Graphics tmpG;int j=0;
			ImageList tmpLst=new ImageList();
			tmpLst.ImageSize=new Size(14,14);
			Lst.SmallImageList=tmpLst;
			for(int i=(int)KnownColor.AliceBlue;i<=(int)KnownColor.YellowGreen;i++)
			{
				tc=Color.FromKnownColor((KnownColor)i);
				Lst.Items.Add(tc.Name);
				// White is preselected because it is the canvas's starting colour.
				if(tc==Color.White){Lst.Focus();Lst.Items[Lst.Items.Count-1].Selected=true;}
				tmpBmp=new Bitmap(14,14);
				tmpG=Graphics.FromImage(tmpBmp);
				tmpG.FillRegion(new SolidBrush(tc),tmpG.Clip);
				// The border is drawn to 13 so that the 1-pixel pen stays inside the 14-pixel
				// swatch.
				tmpG.DrawRectangle(new Pen(new SolidBrush(Color.Black),1),0,0,13,13);
				tmpLst.Images.Add(tmpBmp);
				Lst.Items[j].ImageIndex=j;
				j++;
			}
		}
        public void SetWallpaperColor(Color cl)
        {
            // Selects the list item whose text equals the colour's name. A colour without a list
            // entry leaves nothing selected. The colour then goes to both the preview panel and
            // the canvas.
            ColorsLst.SelectedItems.Clear();
            ColorsLst.Focus();
            foreach (ListViewItem Item in this.ColorsLst.Items)
            {
                if (Item.Text == cl.Name) Item.Selected = true;
            }
            ChCol.BackColor = Wallpaper.BackColor = cl;
        }
		public void CropAply()
		{
			// Frames belong to individual slides, so each slide with a live frame is cropped.
			// IsHandleCreated skips frames that Delete has already disposed.
			foreach (Slide tmpSlide in Wallpaper.Controls) 
			if(tmpSlide.CropFrame!=null && tmpSlide.CropFrame.IsHandleCreated) tmpSlide.CropImage();
			// Leaving crop mode unchecks the menu item, releases the toolbar toggle, and swaps the
			// crop panel back for the property panel.
			CropFlag=false;
			MCr.Checked=false;
			tbCrop.Pushed=false;
			PropPanel.Visible=true;
			CrPanel.Visible=false;
		}
		public void CropCancel()
		{
			CropFlag=false;
			MCr.Checked=false;
			tbCrop.Pushed=false;
			// Cancel only removes the frames; no slide changes.
			foreach (Slide tmpSlide in Wallpaper.Controls) 
				if(tmpSlide.CropFrame!=null && tmpSlide.CropFrame.IsHandleCreated) 
					tmpSlide.CropFrame.Delete();
			PropPanel.Visible=true;
			CrPanel.Visible=false;
		}
		public void CropFunct(bool val)
		{
			// A released toolbar toggle or an unchecked menu item passes false, which discards the
			// frames.
			if(val==false){CropCancel();return;}
			CropFlag=true;
			// The selection is cleared on entry. In crop mode a press on a slide draws a frame
			// instead of selecting the slide.
			UnselectAll();
			MCr.Checked=true;
			tbCrop.Pushed=true;
			PropPanel.Visible=false;
			CrPanel.Visible=true;
			CrPanel.Enabled=true;
		}
		#endregion

        #region Обработчики формы
        private void MainForm_Load(object sender, System.EventArgs e)
		{
			// The minimum height matches the designed height of the side panel.
			MinimumSize=new Size(ScalEdt.Right+5,665);
			// Scaling is set before FitToSize, because ScalingWallpaper divides by the current
			// zoom.
			Scaling=100;
			ProjSaved=false;
			ProjName="";
			ProjSaved=true;
			CropFlag=false;
			// SelectedSlides and Buffer are created here, and most handlers expect both to exist.
			SelectedSlides=new ArrayList();
			Buffer=new MemoryStream();
			// The canvas starts at the 100% working-area size, and TrueWidth and TrueHeight keep
			// that size for rendering.
			TrueWidth=Wallpaper.Width=SystemInformation.WorkingArea.Width;//размер рабочего стола
			TrueHeight=Wallpaper.Height=SystemInformation.WorkingArea.Height;//размер рабочего стола
			// The canvas is then zoomed down to fit DeskPanel.
			FitToSize(DeskPanel.Width,DeskPanel.Height);
			SetColorsList(ref ColorsLst);
		}
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			// The left panel takes the client width minus the side panel and a 3-pixel gap. The
			// side panel is then placed to its right and matched to its height.
			GroupPanel.Width=ClientSize.Width-GroupCnt.Width-3;
			this.GroupCnt.Top=GroupPanel.Top;this.GroupCnt.Left=GroupPanel.Right;
			this.GroupCnt.Height=this.GroupPanel.Height-3;
			// Scaling moves the canvas, so it is pinned back at 15,15 on each resize.
			Wallpaper.Top=15;Wallpaper.Left=15;
		}

		/// <summary>
		/// Устанавливает размер окна рабочего стола
		/// </summary>
		private void FitToSize(int w,int h)
		{
			// A zero width or height returns early, leaving the zoom unchanged.
			if (w==0 || h==0)return;
			// Each ratio leaves a 50-pixel margin. Example: a 1000×700 panel with a 1920×1040
			// working area gives cx = 950/1920 ≈ 0.495 and cy = 650/1040 = 0.625, and the smaller
			// value is kept.
			double cx=((double)w-50)/(double)SystemInformation.WorkingArea.Width;
			double cy=((double)h-50)/(double)SystemInformation.WorkingArea.Height;
			double val=(cx<cy)?cx:cy;
			// Convert.ToInt32 rounds to the nearest ten percent, so 0.495 becomes 50%, and the
			// result can be slightly larger than the exact fit.
			MaxScal=Convert.ToInt32(val*10)*10;
			// Every DeskPanel resize re-zooms the canvas to MaxScal, replacing any zoom chosen by
			// hand.
			ScalingWallpaper(MaxScal);
		}
		/// <summary>
		/// Уменьшает размер одного изображения
		/// </summary>
		private void FitToScreen(Slide ctr)
		{
			// Only slides wider or taller than the canvas change. The longer side is set to the
			// canvas edge and the other side is derived from the aspect ratio, with a second pass
			// if the height still overflows. Example: canvas 960×540 and slide 1200×800 give
			// 960×640, then 810×540.
			if(ctr.Width > Wallpaper.Width || ctr.Height > Wallpaper.Height)
			{
				double dl;
				if(ctr.Width < ctr.Height)
				{
					dl=(double)ctr.Width/(double)ctr.Height;
					ctr.Height = Wallpaper.Height;
					ctr.Width = Convert.ToInt32(ctr.Height * dl);
				}else
				{
					dl=(double)ctr.Height/(double)ctr.Width;
					ctr.Width = Wallpaper.Width;
					ctr.Height = Convert.ToInt32(ctr.Width * dl);
					if((double)ctr.Height/(double)Wallpaper.Height > 1)
					{
						dl=(double)ctr.Width/(double)ctr.Height;
						ctr.Height = Wallpaper.Height;
						ctr.Width = Convert.ToInt32(ctr.Height * dl);
					}
				}
			}
		}

		private void DeskPanel_Resize(object sender, System.EventArgs e)
		{
			FitToSize(DeskPanel.Width,DeskPanel.Height);
		}

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			// File.Create overwrites the old file, and the two paths are written in the order Main
			// reads them.
			string tmpPath=AppDomain.CurrentDomain.BaseDirectory+"wlp.cfg";
			StreamWriter sw=new StreamWriter(File.Create(tmpPath));
			sw.WriteLine(ProjectsPath);
			sw.WriteLine(PicturePath);
			sw.Close();
		}

		private void Wallpaper_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            // On a right-click over empty canvas, the point is recorded and the menu shows only
            // canvas-level items: Select all, Paste and Add image.
            if (e.Button == MouseButtons.Right)
            {
                wMD.X = e.X;
                wMD.Y = e.Y;
                this.Crp.Visible = false;
                this.BrToF.Visible = false;
                this.SenToB.Visible = false;
                this.OneF.Visible = false;
                this.OneB.Visible = false;
                this.Cpy.Visible = false;
                this.Ct.Visible = false;
                this.Dlte.Visible = false;
                this.SelA.Visible = true;
                this.Pst.Visible = true;
                this.AImage.Visible = true;
            }
			// Any press on empty canvas clears the selection.
			UnselectAll();
		}

		private void MainToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Tag strings are parsed to numbers that are separate from ImageIndex. No button has
			// tag 5, so default ignores it. Tag 12 passes the toggle's new Pushed state.
			switch(Convert.ToInt32(e.Button.Tag))
			{
				case 1: OpenFunction();	break;//open project
				case 2: Save(ProjName); break;//save project
				case 3: AddImageFunction(new Point(0,0)); break;//add image to wallpaper
				case 4: DelImageFunction(); break;//delete image from wallpaper
				case 6: CutImageFunction(); break;//cut image to bufer
				case 7: CopyImageFunction(); break;//copy image to bufer
				case 8: PasteImageFunction(new Point(0,0)); break;//paste image from bufer
				case 9: ImageToScreen(); break;//set wallpaper
				case 10: ScalingDown(); break;//scaling wallpaper down
				case 11: ScalingUp(); break;//scaling wallpaper up
				case 12:CropFunct(e.Button.Pushed);break;//cut image
				case 13:GoToSite(Handle);break;
				default: break;
			}
		}

		private void Crp_Click(object sender, System.EventArgs e)
		{
			// This menu item is visible only when a slide is right-clicked in crop mode, and it
			// applies every live frame.
			CropAply();
		}

		private void BrToF_Click(object sender, System.EventArgs e)
		{
			ToBegin();
		}

		private void SenToB_Click(object sender, System.EventArgs e)
		{
			ToEnd();
		}

		private void OneF_Click(object sender, System.EventArgs e)
		{
			OneForward();
		}

		private void OneB_Click(object sender, System.EventArgs e)
		{
			OneBack();
		}

		private void SelA_Click(object sender, System.EventArgs e)
		{
			SelectAll();
		}

		private void Cpy_Click(object sender, System.EventArgs e)
		{
			CopyImageFunction();
		}

		private void Ct_Click(object sender, System.EventArgs e)
		{
			CutImageFunction();
		}

		private void Pst_Click(object sender, System.EventArgs e)
		{
			// Pastes at the canvas point of the last right-click.
			PasteImageFunction(wMD);
		}

		private void AImage_Click(object sender, System.EventArgs e)
		{
			AddImageFunction(wMD);
		}

		private void Dlte_Click(object sender, System.EventArgs e)
		{
			DelImageFunction();
		}

		private void NewProj_Click(object sender, System.EventArgs e)
		{
			NewFunction();
		}

		private void OpP_Click(object sender, System.EventArgs e)
		{
			OpenFunction();
		}

		private void Soh_Click(object sender, System.EventArgs e)
		{
			// An unnamed project is sent on to the Save As dialog.
			Save(ProjName);
		}

		private void SohA_Click(object sender, System.EventArgs e)
		{
			SaveFunction();
		}

		private void Simg_Click(object sender, System.EventArgs e)
		{
			SaveImage();
		}

		private void Ext_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void MAddI_Click(object sender, System.EventArgs e)
		{
			AddImageFunction(new Point(0,0));
		}

		private void MSelA_Click(object sender, System.EventArgs e)
		{
			SelectAll();
		}

		private void MCpy_Click(object sender, System.EventArgs e)
		{
			CopyImageFunction();
		}

		private void MCt_Click(object sender, System.EventArgs e)
		{
			CutImageFunction();
		}

		private void MPst_Click(object sender, System.EventArgs e)
		{
			PasteImageFunction(new Point(0,0));
		}

		private void MDlte_Click(object sender, System.EventArgs e)
		{
			DelImageFunction();
		}

		private void MCr_Click(object sender, System.EventArgs e)
		{
			(sender as MenuItem).Checked=!(sender as MenuItem).Checked;
			// The menu item's check is flipped by hand, and the new state then drives crop mode
			// the same way the toolbar toggle does.
			CropFunct((sender as MenuItem).Checked);
		}

		private void ZoomB_Click(object sender, System.EventArgs e)
		{
			ScalingUp();
		}

		private void ZoomM_Click(object sender, System.EventArgs e)
		{
			ScalingDown();
		}

		private void MBrToF_Click(object sender, System.EventArgs e)
		{
			ToBegin();
		}

		private void MSenToB_Click(object sender, System.EventArgs e)
		{
			ToEnd();
		}

		private void MOneF_Click(object sender, System.EventArgs e)
		{
			OneForward();
		}

		private void MOneB_Click(object sender, System.EventArgs e)
		{
			OneBack();
		}

		private void Abt_Click(object sender, System.EventArgs e)
		{
			// The shared About dialog is hidden after OK so it can be shown again later.
			if(AbDialog.ShowDialog(this)==DialogResult.OK)
			{
				AbDialog.Hide();
			}
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DialogResult res=CloseQuery();
			if(res==DialogResult.Cancel) e.Cancel=true;
			// The closing dialog appears only when closing goes ahead.
			if(res!=DialogResult.Cancel) ClForm.ShowDialog(this);
		}

		private void ScalEdt_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Enter)
			{
				// A trailing percent sign is removed so that text like "80%" parses.
				if(ScalEdt.Text.Length>0 && ScalEdt.Text[ScalEdt.Text.Length-1]=='%')ScalEdt.Text=ScalEdt.Text.Remove(ScalEdt.Text.Length-1,1);
				try
				{
					// Non-numeric or out-of-range text throws and is handled by the catch below,
					// which restores DefScal.
					int tmpVal=Convert.ToInt32(ScalEdt.Text);
					// Accepted zooms run from 20 to MaxScal inclusive.
					if(tmpVal<20 || tmpVal>MaxScal)
					{
						MessageBox.Show(this,"Incorrect value.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						ScalEdt.Text=DefScal;
						Wallpaper.Focus();
						return;
					}else
					{
						// On success the Scaling setter rewrites the box and DefScal with the new
						// value.
						ScalingWallpaper(tmpVal);
					}
				}catch(Exception) 
				{
					MessageBox.Show(this,"Incorrect value.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					ScalEdt.Text=DefScal;
					Wallpaper.Focus();
					return;
				}
			}
		}

		private void ScalEdt_Enter(object sender, System.EventArgs e)
		{
			// The text on entry is remembered, and Leave puts it back, so text typed without
			// pressing Enter is discarded.
			DefScal=ScalEdt.Text;
		}

		private void ScalEdt_Leave(object sender, System.EventArgs e)
		{
			ScalEdt.Text=DefScal;
		}

		private void ColorsLst_Click(object sender, System.EventArgs e)
		{
			// Clicking a colour changes only the preview. The canvas changes when Set is pressed.
			ChCol.BackColor=System.Drawing.Color.FromName(ColorsLst.SelectedItems[0].Text);
		}

		private void SetBut_Click(object sender, System.EventArgs e)
		{
			// Set copies the preview colour onto the canvas and marks the project unsaved.
			Wallpaper.BackColor=ChCol.BackColor;
			ProjSaved=false;
		}

		private void DrBut_Click(object sender, System.EventArgs e)
		{
			// The dialog starts at the preview colour, and OK replaces only the preview.
			AnothColor.Color=ChCol.BackColor;
			if(AnothColor.ShowDialog(this)==DialogResult.OK) ChCol.BackColor=AnothColor.Color;
		}

		/// <summary>
		/// Возвращает значение указывающее активен ли выбранный объект слайдом или нет
		/// </summary>
		private bool SelImage()
		{
			// Slides take focus on mouse down, so an active slide means the last click landed on a
			// slide.
			if(ActiveControl is Slide) return true;
			return false;
		}

		public void MoveIRight()
		{
			// Each step is 10 canvas pixels, which is 20 desktop pixels at 50% zoom.
			foreach (Slide tmp in SelectedSlides)tmp.Left+=10;
			UpdateProp();
			ProjSaved=false;
		}
		public void MoveILeft()
		{
			foreach (Slide tmp in SelectedSlides)tmp.Left-=10;
			UpdateProp();
			ProjSaved=false;
		}
		public void MoveIUp()
		{
			foreach (Slide tmp in SelectedSlides)tmp.Top-=10;
			UpdateProp();
			ProjSaved=false;
		}
		public void MoveIDown()
		{
			foreach (Slide tmp in SelectedSlides)tmp.Top+=10;
			UpdateProp();
			ProjSaved=false;
		}
		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Arrow keys and Delete act only when a slide has focus. The keypad plus and minus
			// keys zoom unless a text box has focus, so typing in the fields is not taken over.
			if(e.KeyCode==Keys.Right && SelImage()) {MoveIRight();return;}
			if(e.KeyCode==Keys.Left && SelImage()) {MoveILeft();return;}
			if(e.KeyCode==Keys.Up && SelImage()) {MoveIUp();return;}
			if(e.KeyCode==Keys.Down && SelImage()) {MoveIDown();return;}
			if(e.KeyCode==Keys.Delete && SelImage()) {DelImageFunction();return;}
			if(e.KeyCode==Keys.Add && !(ActiveControl is TextBox))
			{
				ScalingUp();
				return;
			}
			if(e.KeyCode==Keys.Subtract && !(ActiveControl is TextBox))
			{
				ScalingDown();
				return;
			}
		}

		private void btLeft_Click(object sender, System.EventArgs e)
		{
			MoveILeft();
		}

		private void btRight_Click(object sender, System.EventArgs e)
		{
			MoveIRight();
		}

		private void btUp_Click(object sender, System.EventArgs e)
		{
			MoveIUp();
		}

		private void btDown_Click(object sender, System.EventArgs e)
		{
			MoveIDown();
		}

		private void cbPropor_Click(object sender, System.EventArgs e)
		{
			// val defaults to true, so any state other than Unchecked makes the slides
			// proportional. PropCount changes only for slides whose flag actually changes, and
			// setting true refits each slide to its image's aspect ratio.
			bool val=true;
			if(cbPropor.CheckState==CheckState.Checked) val=true;
			if(cbPropor.CheckState==CheckState.Unchecked) val=false;
			foreach(Slide tmp in SelectedSlides)
			{
				if(val && !tmp.Proportional) PropCount++;
				else if (!val && tmp.Proportional) PropCount--;
				tmp.Proportional=val;
				ProjSaved=false;
			}
		}
		private void PropKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Enter)
			{
				try
				{
					// Non-numeric text throws, and the catch restores the value the field had on
					// entry.
					int tmpIh=Convert.ToInt32((sender as TextBox).Text);
					// The field is chosen by control name, so these strings must match the
					// designer names.
					if((sender as TextBox).Name=="tbLeft")
					{
						// Part of the slide must stay on the canvas horizontally: Left + Width
						// must be above 0 and Left below the canvas width. Example with width 200:
						// -250 is rejected and -150 is accepted.
						if(((SelectedSlides[0] as Slide).Width+tmpIh)<=0) {MessageBox.Show(this,"Value too small.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						if((tmpIh)>=Wallpaper.Width) {MessageBox.Show(this,"Value too big.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						(SelectedSlides[0] as Slide).Left=tmpIh;
					}
					else if((sender as TextBox).Name=="tbTop")
					{
						if(((SelectedSlides[0] as Slide).Height+tmpIh)<=0) {MessageBox.Show(this,"Value too small.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						if((tmpIh)>=Wallpaper.Height) {MessageBox.Show(this,"Value too big.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						(SelectedSlides[0] as Slide).Top=tmpIh;
					}
					else if((sender as TextBox).Name=="tbWidth")
					{
						// Width must be positive. With Proportional set, the height follows the
						// image's aspect ratio. Example: an 800×600 image given width 400 gets
						// height 300, which is also shown in tbHeight.
						if((tmpIh)<=0) {MessageBox.Show(this,"Incorrect value.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						(SelectedSlides[0] as Slide).Width=tmpIh;
						if((SelectedSlides[0] as Slide).Proportional)
						{
							(SelectedSlides[0] as Slide).Height=Convert.ToInt32((double)(SelectedSlides[0] as Slide).Image.Height/(double)(SelectedSlides[0] as Slide).Image.Width*tmpIh);
							tbHeight.Text=(SelectedSlides[0] as Slide).Height.ToString();
						}
					}
					else if((sender as TextBox).Name=="tbHeight")
					{
						if((tmpIh)<=0) {MessageBox.Show(this,"Incorrect value.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);(sender as TextBox).Text=DefPropValue;return;}
						(SelectedSlides[0] as Slide).Height=tmpIh;
						if((SelectedSlides[0] as Slide).Proportional)
						{
							(SelectedSlides[0] as Slide).Width=Convert.ToInt32((double)(SelectedSlides[0] as Slide).Image.Width/(double)(SelectedSlides[0] as Slide).Image.Height*tmpIh);
							tbWidth.Text=(SelectedSlides[0] as Slide).Width.ToString();
						}
					}
					ProjSaved=false;
					// DefPropValue takes the accepted value so that Leave keeps it.
					DefPropValue=tmpIh.ToString();
				}catch(Exception) 
				{
					MessageBox.Show(this,"Incorrect value.","Information",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					(sender as TextBox).Text=DefPropValue;
					return;
				}
			}
		}

		private void PropEdtEnter(object sender, System.EventArgs e)
		{
			DefPropValue=(sender as TextBox).Text;
		}

		private void PropEdtLeave(object sender, System.EventArgs e)
		{
			// Disabled fields were blanked by CheckProperties and are not refilled.
			if((sender as TextBox).Enabled) (sender as TextBox).Text=DefPropValue;
		}

		private void btApl_Click(object sender, System.EventArgs e)
		{
			CropAply();
		}

		private void btCancl_Click(object sender, System.EventArgs e)
		{
			CropCancel();
		}

		/// <summary>
		/// Text of the focused property field on entry, put back on Leave or after a rejected
		/// value.
		/// </summary>
		string DefPropValue;

		private void menuIndex_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}

		private void ShowHelp()
		{
			// Starts hh.exe with the help file name as its argument.
			System.Diagnostics.Process.Start(@"hh.exe","VelroNor.chm");
		}

		#endregion

		/// <summary>
		/// Accepts only the types a project file consists of
		/// </summary>
		private sealed class ProjectBinder:System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Only the type name is checked; the assembly name is ignored. Any type other than
			/// these five throws SerializationException, which OpenFunction's catch turns into a
			/// warning and an empty project.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				switch(typeName)
				{
					case "System.Int32": return typeof(int);
					case "System.Boolean": return typeof(bool);
					case "System.Drawing.Color": return typeof(Color);
					case "System.Drawing.Bitmap": return typeof(Bitmap);
					case "System.Drawing.Imaging.Metafile": return typeof(System.Drawing.Imaging.Metafile);
				}
				throw new System.Runtime.Serialization.SerializationException("Unexpected data in project file.");
			}
		}

		/// <summary>
		/// Класс слайда
		/// </summary>
		public class Slide:PictureBox
		{
			/// <summary>
			/// Delete invokes Dispose on the control's own thread, and disposing the slide takes it
			/// off the canvas.
			/// </summary>
			internal delegate void DispInv();
			/// <summary>
			/// Removes the slide from the canvas and disposes it.
			/// </summary>
			public void Delete()
			{
				Invoke(new DispInv(Dispose));
			}
			/// <summary>
			/// The arrow keys reach the form's KeyDown, which moves the selected slides.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				if(keyData==Keys.Left || keyData==Keys.Right || keyData==Keys.Up || keyData==Keys.Down) return true;
				return base.IsInputKey(keyData);
			}

			#region Режимы слайда
			/// <summary>
			/// Edge handles are docked splitters and corner handles are small panels. Each one
			/// sends its mouse moves to a handler of its own that resizes the slide.
			/// </summary>
			private Splitter TopSplit, BottomSplit, RightSplit, LeftSplit;
			private Panel NWSplit, NESplit, SWSplit, SESplit;
			private bool fSelect;
			private bool fProportional;
			/// <summary>
			/// The form that owns the slide. It is cast to MainForm in nearly every callback, so it
			/// must be set right after construction.
			/// </summary>
			public Control Predok;
			#endregion
			
			/// <summary>
			/// True from a press on any handle until its release.
			/// </summary>
			bool SpltHit;//захвачен ли сплиттер
			bool MouseHit;//захвачена ли мышь
			/// <summary>
			/// Press point in the handle's own coordinates. Each move is measured against it.
			/// </summary>
			Point SpltPoint; //координаты захвата сплиттера
			/// <summary>
			/// Press point in slide coordinates, used as the drag anchor and as the crop frame's
			/// origin.
			/// </summary>
			Point HitPoint;//координаты места захвата мыши

			/// <summary>
			/// Current crop frame, null until the first crop press. A deleted frame stays
			/// referenced, so callers test IsHandleCreated.
			/// </summary>
			public CropBevel CropFrame;
			/// <summary>
			/// Show Splitters
			/// </summary>
			public void ShowSpliters()
			{
				// Edge thickness and corner bounds are set each time the handles are shown,
				// undoing any change from scaling.
				TopSplit.Height=6;TopSplit.Visible=true;
				BottomSplit.Height=6;BottomSplit.Visible=true;
				LeftSplit.Width=6;LeftSplit.Visible=true;
				RightSplit.Width=6;RightSplit.Visible=true;
				NWSplit.Bounds=new System.Drawing.Rectangle(0,0,6,6);NWSplit.Visible=true;
				NESplit.Bounds=new System.Drawing.Rectangle(this.Width-6,0,6,6);NESplit.Visible=true;
				SWSplit.Bounds=new System.Drawing.Rectangle(0,this.Height-6,6,6);SWSplit.Visible=true;
				SESplit.Bounds=new System.Drawing.Rectangle(this.Width-6,this.Height-6,6,6);SESplit.Visible=true;
			}
			/// <summary>
			/// Hide Splitters
			/// </summary>
			public void HideSpliters()
			{
				TopSplit.Visible=false;
				BottomSplit.Visible=false;
				LeftSplit.Visible=false;
				RightSplit.Visible=false;
				NWSplit.Visible=false;
				SWSplit.Visible=false;
				NESplit.Visible=false;
				SESplit.Visible=false;
			}

			/// <summary>
			/// All handles start hidden, and the corner panels are brought in front of the docked
			/// edges.
			/// </summary>
			public Slide()
			{
//Верхний сплиттер
				TopSplit=new Splitter();
				TopSplit.Parent=this;
				TopSplit.Dock=DockStyle.Top;
				TopSplit.BorderStyle=BorderStyle.FixedSingle;
				TopSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				TopSplit.MouseMove += new MouseEventHandler(TopSplitterMoved);
				TopSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				TopSplit.BackColor=Color.White;
				TopSplit.Visible=false;
//Нижний сплиттер
				BottomSplit=new Splitter();
				BottomSplit.Parent=this;
				BottomSplit.Dock=DockStyle.Bottom;
				BottomSplit.BorderStyle=BorderStyle.FixedSingle;
				BottomSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				BottomSplit.MouseMove += new MouseEventHandler(BottomSplitterMoved);
				BottomSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				BottomSplit.BackColor=Color.White;
				BottomSplit.Visible=false;
//Правый сплиттер
				RightSplit=new Splitter();
				RightSplit.Parent=this;
				RightSplit.Dock=DockStyle.Right;
				RightSplit.BorderStyle=BorderStyle.FixedSingle;
				RightSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				RightSplit.MouseMove += new MouseEventHandler(RightSplitterMoved);
				RightSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				RightSplit.BackColor=Color.White;
				RightSplit.Visible=false;
//Левый сплиттер
				LeftSplit=new Splitter();
				LeftSplit.Parent=this;
				LeftSplit.Dock=DockStyle.Left;
				LeftSplit.BorderStyle=BorderStyle.FixedSingle;
				LeftSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				LeftSplit.MouseMove += new MouseEventHandler(LeftSplitterMoved);
				LeftSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				LeftSplit.BackColor=Color.White;
				LeftSplit.Visible=false;
//Сплиттер северо-запад
				NWSplit=new Panel();NWSplit.Parent=this;
				// Corner panels are 7 pixels here and become 6 when ShowSpliters sets their
				// bounds.
				NWSplit.Size=new System.Drawing.Size(7,7);
				NWSplit.BackColor = System.Drawing.Color.Black;
				NWSplit.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
				NWSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				NWSplit.MouseMove += new MouseEventHandler(NWSplitterMoved);
				NWSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				NWSplit.Visible=false;
				NWSplit.BringToFront();
//Сплиттер северо-восток
				NESplit=new Panel();NESplit.Parent=this;
				NESplit.Size=new System.Drawing.Size(7,7);
				NESplit.BackColor = System.Drawing.Color.Black;
				NESplit.Cursor = System.Windows.Forms.Cursors.SizeNESW;
				NESplit.MouseDown += new MouseEventHandler(SplitterCapture);
				NESplit.MouseMove += new MouseEventHandler(NESplitterMoved);
				NESplit.MouseUp += new MouseEventHandler(SplitterReleas);
				NESplit.Visible=false;
				NESplit.BringToFront();
//Сплиттер юго-запад
				SWSplit=new Panel();SWSplit.Parent=this;
				SWSplit.Size=new System.Drawing.Size(7,7);
				SWSplit.BackColor = System.Drawing.Color.Black;
				SWSplit.Cursor = System.Windows.Forms.Cursors.SizeNESW;
				SWSplit.MouseDown += new MouseEventHandler(SplitterCapture);
				SWSplit.MouseMove += new MouseEventHandler(SWSplitterMoved);
				SWSplit.MouseUp += new MouseEventHandler(SplitterReleas);
				SWSplit.Visible=false;
				SWSplit.BringToFront();
//Сплиттер юго-восток
				SESplit=new Panel();SESplit.Parent=this;
				SESplit.Size=new System.Drawing.Size(7,7);
				SESplit.BackColor = System.Drawing.Color.Black;
				SESplit.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
				SESplit.MouseDown += new MouseEventHandler(SplitterCapture);
				SESplit.MouseMove += new MouseEventHandler(SESplitterMoved);
				SESplit.MouseUp += new MouseEventHandler(SplitterReleas);
				SESplit.Visible=false;
				SESplit.BringToFront();

		
				MouseHit=SpltHit=false;
				// The field is set directly, because the Proportional setter would call into
				// Predok, which is not set yet.
				fProportional=true;
//добавляем обработчики событий:
				this.MouseDown += new MouseEventHandler(Slide_MouseDown);
				this.MouseMove += new MouseEventHandler(Slide_MouseMove);
				this.MouseUp += new MouseEventHandler(Slide_MouseUp);
				this.Resize+=new EventHandler(Slide_Resize);
			}
			/// <summary>
			/// StretchImage makes the picture fill whatever size the slide is given, and the
			/// starting size is the image's own.
			/// </summary>
			public Slide(Image im):this()
			{
				this.SizeMode=PictureBoxSizeMode.StretchImage;
				this.Width=im.Width;
				this.Height=im.Height;
				this.Image=im;
			}
			public Slide(Control par,Image im):this(im)
			{
				// Assigning Parent adds the slide after the existing children, so it sits behind
				// the slides already there.
				this.Parent=par;
			}
			public Slide(Control par,Image im,int X,int Y,int cx,int cy):this(par,im)
			{
				Left=X;
				Top=Y;
				Width=cx;
				Height=cy;
			}
			public Slide(Control par,Image im,int X,int Y):this(par,im)
			{
				Left=X;
				Top=Y;
			}
			public void CropImage()
			{
				// Frames smaller than 5 pixels either way are ignored and left in place.
				if(this.CropFrame.Width<5 || this.CropFrame.Height<5) return;
				Bitmap im=new Bitmap(CropFrame.Width,CropFrame.Height);
				// The image is first redrawn at the slide's displayed size, so the frame bounds,
				// in slide pixels, pick the area the user saw. The result has the displayed
				// resolution: a 1600-pixel image shown 400 wide keeps at most 400 pixels across.
				Bitmap newim=new Bitmap(Width,Height);
				Graphics g=Graphics.FromImage(newim);
				g.DrawImage(Image,0,0,Width,Height);
				g=Graphics.FromImage(im);
				g.DrawImage(newim,new Rectangle(0,0,CropFrame.Width,CropFrame.Height),
					CropFrame.Bounds,GraphicsUnit.Pixel);
				newim.Dispose();
				// The new position is the slide's position plus the frame's offset, so the cropped
				// area stays where it was on the canvas.
				int tX=Left+CropFrame.Left;
				int tY=Top+CropFrame.Top;
				CropFrame.Delete();
				// AutoSize makes the control take the new image's size, and StretchImage is
				// restored afterwards for later resizing. The size is also set outright, since
				// Mono applies AutoSize only at the next layout.
				SizeMode=PictureBoxSizeMode.AutoSize;
				Image=im;
				Size=im.Size;
				Left=tX;
				Top=tY;
				SizeMode=PictureBoxSizeMode.StretchImage;
				(Predok as MainForm).UpdateProp();
			}
			#region Свойства объекта Slide
			public bool Proportional
			{
				get
				{
					return this.fProportional;
				}
				set
				{
					// When set true, the longer displayed side is kept and the other side is
					// derived from the image's aspect ratio. Example: a 400×400 slide holding an
					// 800×600 image has Width <= Height, so Width becomes 800/600*400 = 533. The
					// form then fits the slide to the canvas and refreshes the fields.
					if(value==true)
					{
						if(Width>Height && Image!=null) Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
						else if(Width<=Height && Image!=null)Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*Height);
						(Predok as MainForm).FitToScreen(this);
						(Predok as MainForm).UpdateProp();
					}
					this.fProportional=value;
				}
			}
			/// <summary>
			/// Возвращает выделен контрол или нет.
			/// Если значение установить в true то контрол окажется выделенным.
			/// </summary>
			public bool Selected
			{
				get
				{
					return fSelect;
				}
				set
				{
					// Handles are shown or hidden on every assignment. SelectedSlides and
					// PropCount change only on a real change of state, so setting true twice does
					// not add the slide twice.
					if(value==true) ShowSpliters();
					else HideSpliters();
					if(value==true && fSelect==false)
					{
						((MainForm)Predok).SelectedSlides.Add(this);
						if(this.Proportional==true) ((MainForm)Predok).PropCount++;
						((MainForm)Predok).CheckProperties();
					}
					else if(value==false && fSelect==true)
					{
						((MainForm)Predok).SelectedSlides.Remove(this);
						if(this.Proportional==true) ((MainForm)Predok).PropCount--;
						((MainForm)Predok).CheckProperties();
					}
					fSelect=value;
				}
			}
			#endregion

			#region Функции слайда

			/// <summary>
			/// All eight handles share this press handler and the release handler below.
			/// </summary>
			private void SplitterCapture(object sender,MouseEventArgs e)
			{
				SpltHit=true;
				SpltPoint.X=e.X;
				SpltPoint.Y=e.Y;
			}
			private void SplitterReleas(object sender,MouseEventArgs e)
			{
				SpltHit=false;
			}

			private void TopSplitterMoved(object sender, MouseEventArgs e)
			{
				// Top and Height change by the same amount, so the bottom edge stays put. Below 50
				// pixels only upward growth is accepted. Example: pressed at y=3 and now at y=-7,
				// the slide grows 10 pixels upward.
				if(SpltHit==true && this.Height>=50)
				{
					Top-=SpltPoint.Y-e.Y;
					Height+=SpltPoint.Y-e.Y;
					if(Proportional==true)Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*Height);
					(Predok as MainForm).ProjSaved=false;
				}
				else if(SpltHit==true && this.Height<50 && SpltPoint.Y-e.Y>0)	
				{
					Top-=SpltPoint.Y-e.Y;
					Height+=SpltPoint.Y-e.Y;
					if(Proportional==true)Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*Height);
					(Predok as MainForm).ProjSaved=false;
				}
				(Predok as MainForm).UpdateProp();
			}
			private void BottomSplitterMoved(object sender, MouseEventArgs e)
			{
				// Only Height changes, so the top stays put. Below 50 pixels only a downward drag
				// is accepted.
				if(SpltHit==true &&  this.Height>=50)
				{
					Height-=SpltPoint.Y-e.Y;
					if(Proportional==true)Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*Height);
					(Predok as MainForm).ProjSaved=false;
				}
				else if(SpltHit==true && this.Height<50 && SpltPoint.Y-e.Y<0)
				{
					Height-=SpltPoint.Y-e.Y;
					if(Proportional==true)Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*Height);
					(Predok as MainForm).ProjSaved=false;
				}
				(Predok as MainForm).UpdateProp();
			}
			private void RightSplitterMoved(object sender, MouseEventArgs e)
			{
				// Only Width changes, so the left edge stays put. Below 50 pixels only a rightward
				// drag is accepted.
				if(SpltHit==true && this.Width>=50)
				{
					Width-=SpltPoint.X-e.X;
					if(Proportional==true)Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
					(Predok as MainForm).ProjSaved=false;
				}
				else if(SpltHit==true && this.Width<50 && SpltPoint.X-e.X<0)
				{
					Width-=SpltPoint.X-e.X;
					if(Proportional==true)Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
					(Predok as MainForm).ProjSaved=false;
				}
				(Predok as MainForm).UpdateProp();
			}
			private void LeftSplitterMoved(object sender, MouseEventArgs e)
			{
				// Left and Width change together, so the right edge stays put. Below 50 pixels
				// only a leftward drag is accepted.
				if(SpltHit==true && this.Width>=50)
				{
					Left-=SpltPoint.X-e.X;
					Width+=SpltPoint.X-e.X;
					if(Proportional==true)Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
					(Predok as MainForm).ProjSaved=false;
				}
				else if(SpltHit==true && this.Width<50 && SpltPoint.X-e.X>0)
				{
					Left-=SpltPoint.X-e.X;
					Width+=SpltPoint.X-e.X;
					if(Proportional==true)Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
					(Predok as MainForm).ProjSaved=false;
				}
				(Predok as MainForm).UpdateProp();
			}
			private void NWSplitterMoved(object sender, MouseEventArgs e)
			{
				// At 50 pixels or more each way, both edges follow the cursor. In proportional
				// mode the horizontal drag leads, and Top moves by that amount times the image's
				// height-to-width ratio.
				if(SpltHit==true && this.Width>=50 && this.Height>=50)
				{
					if(!Proportional)
					{
						this.Left-=SpltPoint.X-e.X;
						this.Top-=SpltPoint.Y-e.Y;
						this.Width+=SpltPoint.X-e.X;
						this.Height+=SpltPoint.Y-e.Y;
					}
					else
					{
						this.Left-=this.SpltPoint.X-e.X;
						this.Top-=Convert.ToInt32((double)Image.Height/(double)Image.Width*(SpltPoint.X-e.X));
						this.Width+=this.SpltPoint.X-e.X;
						this.Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*Width);
					}
					(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
				}
				else if(SpltHit==true)
				{
					// When either side is under 50 pixels, only drags that do not shrink the small
					// side are applied. A proportional slide changes only on an up-left drag.
					if(this.Width<50 || this.Height<50)
					{
						if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Left-=SpltPoint.X-e.X;
								this.Width+=SpltPoint.X-e.X;
							}
						}
						else if(SpltPoint.X-e.X<0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Top-=SpltPoint.Y-e.Y;
								this.Height+=SpltPoint.Y-e.Y;
							}
						}
						else if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Left-=SpltPoint.X-e.X;
								this.Top-=SpltPoint.Y-e.Y;
								this.Width+=SpltPoint.X-e.X;
								this.Height+=SpltPoint.Y-e.Y;
							}
							else
							{
								this.Top-=SpltPoint.Y-e.Y;
								this.Left-=this.Width-Convert.ToInt32((double)Image.Width/(double)Image.Height*this.Height);
								this.Height+=SpltPoint.Y-e.Y;
								this.Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*this.Height);
							}
						}
						(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
					}
				}
			}
			private void NESplitterMoved(object sender, MouseEventArgs e)
			{
				// Top and right edges follow the cursor. In proportional mode the vertical drag
				// leads and the width is derived from the new height.
				if(SpltHit==true && this.Width>=50 && this.Height>=50)
				{
					if(!Proportional)
					{
						this.Top-=SpltPoint.Y-e.Y;
						this.Width-=SpltPoint.X-e.X;
						this.Height+=SpltPoint.Y-e.Y;
					}
					else
					{
						this.Top-=SpltPoint.Y-e.Y;
						this.Height+=SpltPoint.Y-e.Y;
						this.Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*this.Height);
					}
					(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
				}
				else if(SpltHit==true)
				{
					// When either side is under 50 pixels, only drags that do not shrink the small
					// side are applied. A proportional slide changes only on an up-right drag.
					if(this.Width<50 || this.Height<50)
					{
						if(SpltPoint.X-e.X<0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Width-=SpltPoint.X-e.X;
							}
						}
						else if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Top-=SpltPoint.Y-e.Y;
								this.Height+=SpltPoint.Y-e.Y;
							}
						}
						else if(SpltPoint.X-e.X<0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Width-=SpltPoint.X-e.X;
								this.Top-=SpltPoint.Y-e.Y;
								this.Height+=SpltPoint.Y-e.Y;
							}
							else
							{
								this.Top-=SpltPoint.Y-e.Y;
								this.Height+=SpltPoint.Y-e.Y;
								this.Width=Convert.ToInt32((double)Image.Width/(double)Image.Height*this.Height);
							}
						}
						(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
					}
				}
			}
			private void SWSplitterMoved(object sender, MouseEventArgs e)
			{
				// Left and bottom edges follow the cursor. In proportional mode the horizontal
				// drag leads and the height is derived from the new width.
				if(SpltHit==true && this.Width>=50 && this.Height>=50)
				{
					if(!Proportional)
					{
						this.Left-=SpltPoint.X-e.X;
						this.Width+=SpltPoint.X-e.X;
						this.Height-=SpltPoint.Y-e.Y;
					}
					else
					{
						this.Left-=SpltPoint.X-e.X;
						this.Width+=SpltPoint.X-e.X;
						this.Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*this.Width);
					}
					(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
				}
				else if(SpltHit==true)
				{
					// When either side is under 50 pixels, only drags that do not shrink the small
					// side are applied. A proportional slide changes only on a down-left drag.
					if(this.Width<50 || this.Height<50)
					{
						if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Left-=SpltPoint.X-e.X;
								this.Width+=SpltPoint.X-e.X;
							}
						}
						else if(SpltPoint.X-e.X<=0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Height-=SpltPoint.Y-e.Y;
							}
						}
						else if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Left-=SpltPoint.X-e.X;
								this.Width+=SpltPoint.X-e.X;
								this.Height-=SpltPoint.Y-e.Y;
							}
							else
							{
								this.Left-=SpltPoint.X-e.X;
								this.Width+=SpltPoint.X-e.X;
								this.Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*this.Width);
							}
						}
						(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
					}
				}
			}
			private void SESplitterMoved(object sender, MouseEventArgs e)
			{
				// Only Width and Height change, so the top-left corner stays put. In proportional
				// mode the width leads.
				if(SpltHit==true && this.Width>=50 && this.Height>=50)
				{
					if(!Proportional)
					{
						this.Width-=SpltPoint.X-e.X;
						this.Height-=SpltPoint.Y-e.Y;
					}
					else
					{
						this.Width-=SpltPoint.X-e.X;
						this.Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*this.Width);
					}
					(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
				}
				else if(SpltHit==true)
				{
					// When either side is under 50 pixels, only drags that do not shrink the small
					// side are applied. A proportional slide changes only on a down-right drag.
					if(this.Width<50 || this.Height<50)
					{
						if(SpltPoint.X-e.X<0 && SpltPoint.Y-e.Y>0)
						{
							if(!this.Proportional)
							{
								this.Width-=SpltPoint.X-e.X;
							}
						}
						else if(SpltPoint.X-e.X>0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Height-=SpltPoint.Y-e.Y;
							}
						}
						else if(SpltPoint.X-e.X<0 && SpltPoint.Y-e.Y<0)
						{
							if(!this.Proportional)
							{
								this.Width-=SpltPoint.X-e.X;
								this.Height-=SpltPoint.Y-e.Y;
							}
							else
							{
								this.Width-=SpltPoint.X-e.X;
								this.Height=Convert.ToInt32((double)Image.Height/(double)Image.Width*this.Width);
							}
						}
						(Predok as MainForm).ProjSaved=false;
				(Predok as MainForm).UpdateProp();
					}
				}
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				// In crop mode the cursor becomes a crosshair over the slide.
				if((Predok as MainForm).CropFlag) this.Cursor=Cursors.Cross;
				else this.Cursor=Cursors.Default;
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				if((Predok as MainForm).CropFlag) this.Cursor=Cursors.Default;
			}
			/// <summary>
			/// слайд в собственности
			/// </summary>
			public void Slide_MouseDown(object sender, MouseEventArgs e)
			{
				// Taking focus makes this slide ActiveControl, which the form's key handling
				// checks.
				Focus();
				MouseHit=true;
				HitPoint.X=e.X;
				HitPoint.Y=e.Y;
				// In crop mode a left press captures the mouse, deletes any earlier frame on this
				// slide, and starts a transparent frame at the press point.
				if((Predok as MainForm).CropFlag && e.Button!=MouseButtons.Right)
				{
					Capture=true;
					if(this.CropFrame!=null && this.CropFrame.IsHandleCreated)
						this.CropFrame.Delete();
					this.CropFrame=new CropBevel();
					CropFrame.Parent=this;
					CropFrame.Location=HitPoint;
					CropFrame.BackColor=Color.Transparent;
				}
				else if(!(Predok as MainForm).CropFlag)
				{
					// A copy is iterated because clearing other slides' Selected removes them from
					// the live list.
					ArrayList tmpArray=(ArrayList)(Predok as MainForm).SelectedSlides.Clone();
					// Ctrl adds this slide to the selection. A plain press on an unselected slide
					// clears the others, while a press on an already selected slide keeps the
					// group so that it can be dragged.
					if(Control.ModifierKeys==Keys.Control) Selected=true;
					else
					{
						if(Selected==false)
							foreach (Slide tmp in tmpArray) tmp.Selected=false;
						Selected=true;
					}
				}
				// A right press shows the slide-level menu items, with Crop shown only in crop
				// mode.
				if(e.Button==System.Windows.Forms.MouseButtons.Right)
				{
					if((Predok as MainForm).CropFlag) (Predok as MainForm).Crp.Visible=true;
					else (Predok as MainForm).Crp.Visible=false;
					(Predok as MainForm).BrToF.Visible=true;
					(Predok as MainForm).SenToB.Visible=true;
					(Predok as MainForm).OneB.Visible=true;
					(Predok as MainForm).OneF.Visible=true;
					(Predok as MainForm).Cpy.Visible=true;
					(Predok as MainForm).Ct.Visible=true;
					(Predok as MainForm).Dlte.Visible=true;
					(Predok as MainForm).Pst.Visible=false;
					(Predok as MainForm).SelA.Visible=false;
					(Predok as MainForm).AImage.Visible=false;
				}

			}
			public void Slide_MouseMove(object sender, MouseEventArgs e)
			{
				// Dragging with the right button does nothing.
				if(e.Button==MouseButtons.Right) return;
				if((Predok as MainForm).CropFlag && MouseHit)
				{
					// The frame spans from the press point to the cursor in any direction, and its
					// origin moves when the drag goes left or up. Example: press at (100,80) and
					// cursor at (60,120) give width 40 at left 60, and height 40 at top 80.
					if(HitPoint.X-e.X<0) CropFrame.Width=-HitPoint.X+e.X;
					else
					{
						CropFrame.Width=HitPoint.X-e.X;
						CropFrame.Left=HitPoint.X-CropFrame.Width;
					}
					if(HitPoint.Y-e.Y<0) CropFrame.Height=-HitPoint.Y+e.Y;
					else
					{
						CropFrame.Height=HitPoint.Y-e.Y;
						CropFrame.Top=HitPoint.Y-CropFrame.Height;
					}
				}
				else if(MouseHit)
				{
					// Every selected slide moves by the cursor's offset from the press point.
					// Because the grabbed slide moves under the cursor, that offset is measured
					// anew on each move. Example: press at (10,10) and move to (15,12) shift each
					// slide by 5 and 2.
					foreach (Slide active in (Predok as MainForm).SelectedSlides)
					{
						active.Left=active.Left-(HitPoint.X-e.X);
						active.Top=active.Top-(HitPoint.Y-e.Y);
						(Predok as MainForm).ProjSaved=false;
					}
					(Predok as MainForm).UpdateProp();
				}
			}
			public void Slide_MouseUp(object sender, MouseEventArgs e)
			{
				MouseHit=false;
			}
			private void Slide_Resize(object sender, EventArgs e)
			{
				// Corner handles are moved back to the corners after every size change.
				this.NWSplit.Location=new System.Drawing.Point(0,0);
				this.NESplit.Location=new System.Drawing.Point(this.Width-6,0);
				this.SWSplit.Location=new System.Drawing.Point(0,this.Height-6);
				this.SESplit.Location=new System.Drawing.Point(this.Width-6,this.Height-6);
			}
			#endregion
		}

		/// <summary>
		/// Panel that paints a crop rectangle over a slide and passes presses back to that slide.
		/// </summary>
		public class CropBevel:Panel
		{
			internal delegate void DispInv();
			/// <summary>
			/// Removes the frame from its slide and disposes it.
			/// </summary>
			public void Delete()
			{
				Invoke(new DispInv(Dispose));
			}
			public CropBevel()
			{
				this.Cursor=Cursors.Cross;
				// These styles let OnPaint draw the whole frame through a back buffer.
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);
				UpdateStyles();
			}
			protected override void OnPaint(PaintEventArgs e)
			{
				System.Drawing.Drawing2D.HatchBrush hb=new System.Drawing.Drawing2D.HatchBrush(
					System.Drawing.Drawing2D.HatchStyle.Percent50,
					Color.Black,Color.White);
				Pen DrawPen=new Pen(hb,4);
				// A 4-pixel hatched border is drawn inset by 4 pixels, with a 6-pixel black square
				// at each corner.
				e.Graphics.DrawRectangle(DrawPen,4,4,Width-8,Height-8);
				e.Graphics.FillRectangle(new SolidBrush(Color.Black),2,2,6,6);
				e.Graphics.FillRectangle(new SolidBrush(Color.Black),this.Width-8,2,6,6);
				e.Graphics.FillRectangle(new SolidBrush(Color.Black),2,this.Height-8,6,6);
				e.Graphics.FillRectangle(new SolidBrush(Color.Black),this.Width-8,this.Height-8,6,6);
			}
			protected override void OnMouseDown(MouseEventArgs e)
			{
				// The press is converted to slide coordinates and passed to Slide_MouseDown, so a
				// press inside an existing frame deletes it and starts a new one at that point.
				MouseEventArgs m=new MouseEventArgs(e.Button,e.Clicks,e.X+Left,e.Y+Top,e.Delta);				
				(Parent as Slide).Invoke(
					new MouseEventHandler(((Slide)Parent).Slide_MouseDown),
					new object[]{Parent,m});
			}
			protected override void OnResize(EventArgs e)
			{
				base.OnResize (e);
				// The border depends on the frame's size, so the whole frame is repainted after
				// each resize.
				Invalidate();
			}
		}
	}
}
