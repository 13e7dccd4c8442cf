namespace Garvatec.Windows.Local
{
    partial class MainWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.mainStatusStrip = new System.Windows.Forms.StatusStrip();
            this.noSessionsFoundPanel = new System.Windows.Forms.Panel();
            this.btnViewSiteVideo = new Garvatec.Windows.UI.GreenButton();
            this.label1 = new System.Windows.Forms.Label();
            this.sessionsListGrid = new Garvatec.Windows.Local.Views.SessionsListGrid();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.exitButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.openSessionButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.gettingStartedButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.downloadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.noSessionsFoundPanel.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.mainStatusStrip);
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.noSessionsFoundPanel);
            this.toolStripContainer.ContentPanel.Controls.Add(this.sessionsListGrid);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(526, 254);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(526, 279);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.mainToolStrip);
            // 
            // mainStatusStrip
            // 
            this.mainStatusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.mainStatusStrip.Location = new System.Drawing.Point(0, 0);
            this.mainStatusStrip.Name = "mainStatusStrip";
            this.mainStatusStrip.Size = new System.Drawing.Size(202, 22);
            this.mainStatusStrip.TabIndex = 0;
            this.mainStatusStrip.Text = "statusStrip1";
            this.mainStatusStrip.Visible = false;
            // 
            // noSessionsFoundPanel
            // 
            this.noSessionsFoundPanel.Controls.Add(this.btnViewSiteVideo);
            this.noSessionsFoundPanel.Controls.Add(this.label1);
            this.noSessionsFoundPanel.Location = new System.Drawing.Point(285, 21);
            this.noSessionsFoundPanel.MinimumSize = new System.Drawing.Size(227, 176);
            this.noSessionsFoundPanel.Name = "noSessionsFoundPanel";
            this.noSessionsFoundPanel.Size = new System.Drawing.Size(227, 176);
            this.noSessionsFoundPanel.TabIndex = 1;
            // 
            // btnViewSiteVideo
            // 
            this.btnViewSiteVideo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnViewSiteVideo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnViewSiteVideo.ForeColor = System.Drawing.Color.White;
            this.btnViewSiteVideo.Location = new System.Drawing.Point(10, 98);
            this.btnViewSiteVideo.Margin = new System.Windows.Forms.Padding(4);
            this.btnViewSiteVideo.Name = "btnViewSiteVideo";
            this.btnViewSiteVideo.Size = new System.Drawing.Size(205, 40);
            this.btnViewSiteVideo.TabIndex = 2;
            this.btnViewSiteVideo.Text = "Getting Started Video";
            this.btnViewSiteVideo.Click += new System.EventHandler(this.btnViewSiteVideo_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(221, 22);
            this.label1.TabIndex = 0;
            this.label1.Text = "No Loupe-enabled applications detected";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // sessionsListGrid
            // 
            this.sessionsListGrid.Location = new System.Drawing.Point(0, 0);
            this.sessionsListGrid.Name = "sessionsListGrid";
            this.sessionsListGrid.Size = new System.Drawing.Size(231, 224);
            this.sessionsListGrid.TabIndex = 0;
            this.sessionsListGrid.SelectedItemsChanged += new System.EventHandler(this.sessionsListGrid_SelectedItemsChanged);
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.AllowMerge = false;
            this.mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitButton,
            this.toolStripSeparator4,
            this.openSessionButton,
            this.toolStripSeparator1,
            this.gettingStartedButton,
            this.toolStripSeparator3,
            this.helpToolStripButton,
            this.downloadToolStripButton});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.Size = new System.Drawing.Size(526, 25);
            this.mainToolStrip.Stretch = true;
            this.mainToolStrip.TabIndex = 0;
            // 
            // exitButton
            // 
            this.exitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.exitButton.Image = global::Garvatec.Windows.Local.Properties.Resources.Close;
            this.exitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(23, 22);
            this.exitButton.Text = "Exit";
            this.exitButton.ToolTipText = "Exit Loupe Viewer";
            this.exitButton.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // openSessionButton
            // 
            this.openSessionButton.Image = global::Garvatec.Windows.Local.Properties.Resources.OpenSession;
            this.openSessionButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openSessionButton.Name = "openSessionButton";
            this.openSessionButton.Size = new System.Drawing.Size(98, 22);
            this.openSessionButton.Text = "Open Session";
            this.openSessionButton.ToolTipText = "Start a new live log view for the selected session";
            this.openSessionButton.Click += new System.EventHandler(this.openSessionButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // gettingStartedButton
            // 
            this.gettingStartedButton.Image = global::Garvatec.Windows.Local.Properties.Resources.Video;
            this.gettingStartedButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.gettingStartedButton.Name = "gettingStartedButton";
            this.gettingStartedButton.Size = new System.Drawing.Size(106, 22);
            this.gettingStartedButton.Text = "Getting Started";
            this.gettingStartedButton.ToolTipText = "View our Getting Started with Loupe video series (online)";
            this.gettingStartedButton.Click += new System.EventHandler(this.btnViewSiteVideo_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripButton.Image")));
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.helpToolStripButton.Text = "He&lp";
            this.helpToolStripButton.ToolTipText = "View Loupe Help (online)";
            this.helpToolStripButton.Click += new System.EventHandler(this.helpToolStripButton_Click);
            // 
            // downloadToolStripButton
            // 
            this.downloadToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.downloadToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.downloadToolStripButton.Image = global::Garvatec.Windows.Local.Properties.Resources.Download;
            this.downloadToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.downloadToolStripButton.Name = "downloadToolStripButton";
            this.downloadToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.downloadToolStripButton.Text = "Download Loupe Desktop";
            this.downloadToolStripButton.ToolTipText = "Download Loupe Desktop (Free tool for deeper log file analysis)";
            this.downloadToolStripButton.Click += new System.EventHandler(this.downloadToolStripButton_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(526, 279);
            this.Controls.Add(this.toolStripContainer);
            this.MinimumSize = new System.Drawing.Size(249, 117);
            this.Name = "MainWindow";
            this.Text = "Local Sessions";
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.noSessionsFoundPanel.ResumeLayout(false);
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.StatusStrip mainStatusStrip;
        private Garvatec.Windows.Local.Views.SessionsListGrid sessionsListGrid;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.ToolStripButton downloadToolStripButton;
        private System.Windows.Forms.ToolStripButton openSessionButton;
        private System.Windows.Forms.Panel noSessionsFoundPanel;
        private System.Windows.Forms.Label label1;
        private Garvatec.Windows.UI.GreenButton btnViewSiteVideo;
        private System.Windows.Forms.ToolStripButton gettingStartedButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton exitButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    }
}
