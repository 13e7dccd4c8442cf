/*
 * Shows sessions from a SessionSummaryCollection in a read-only grid, one row per session, with a
 * severity icon, a caption, the start time and message counts. Assigning Sessions rebinds the
 * grid. The CellFormatting handler fills the icon and caption cells from each row's bound
 * ISessionSummary instead of from bound properties. Double-clicking a row raises SessionsOpen with
 * that session's Id. Grid selection changes are forwarded as SelectedItemsChanged, and listeners
 * then read the new selection through SelectedItems. InitializeComponent must run before the
 * constructor adjusts the grid and its columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Garvatec.Data;
using Garvatec.Windows.Local.Properties;
using Garvatec.Windows.UI;

using Loupe.Extensibility.Data;

namespace Garvatec.Windows.Local.Views
{
    /// <summary>
    /// A sessions list grid designed around the SessionSummaryCollection from Garvatec.Data
    /// </summary>
    public class SessionsListGrid : UserControl
    {
        /// <summary>
        /// The collection currently bound to the grid, or null until one is assigned.
        /// SetDisplaySessions compares against it by reference to skip rebinding.
        /// </summary>
        private SessionSummaryCollection m_SessionsList;

        /// <summary>
        /// Fired when the user wants to open one or more of the selected items
        /// </summary>
        public event EventHandler<SelectedItemsEventArgs<Guid>> SessionsOpen;

        /// <summary>
        /// Fired when the SelectedItems selection is changed
        /// </summary>
        public event EventHandler SelectedItemsChanged;

        /// <summary>
        /// Prepares the component for use
        /// </summary>
        public SessionsListGrid()
        {
            InitializeComponent();
            // With auto-generation off, the grid shows only the designer columns instead of adding
            // a column for every public property of the bound summaries.
            sessionsGridView.AutoGenerateColumns = false;
            // With a null NullValue, rows that get no severity icon show an empty cell instead of
            // the image column's default placeholder image.
            severityIconColumn.DefaultCellStyle.NullValue = null;
        }

        /// <summary>
        /// Set or get the collection of sessions to display in this control.
        /// </summary>
        /// <remarks>
        /// You can assign a single session as the only session displayed or assign
        /// an entire repository to the control and it will show those sessions.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SessionSummaryCollection Sessions
        {
            get { return m_SessionsList; }
            set { SetDisplaySessions(value); }
        }

        /// <summary>
        /// The list of sessions that the user has selected, if any.  Will be empty if nothing selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<ISessionSummary> SelectedItems
        {
            // Builds a new list on each call, so callers get a snapshot of the selection. The list
            // is empty when no row is selected.
            get { return sessionsGridView.SelectedRows.Cast<DataGridViewRow>().Select(row=> (ISessionSummary)row.DataBoundItem).ToList(); }
        }

        /// <summary>
        /// Occurs when the SelectedItems selection is changed
        /// </summary>
        protected virtual void OnSelectedItemsChanged()
        {
            // Copying the delegate to a local before the null check stops a handler removed
            // between the check and the call from causing a null reference.
            var localEvent = SelectedItemsChanged;
            if (localEvent != null)
                localEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the user double-clicks or otherwise indicates they want to open the specified item(s)
        /// </summary>
        protected virtual void OnSessionsOpen(SelectedItemsEventArgs<Guid> e)
        {
            var localEvent = SessionsOpen;
            if (localEvent != null)
                localEvent(this, e);
        }

        /// <summary>
        /// Assigns the specified lists of sessions to be loaded into the combo boxes when they next update
        /// </summary>
        /// <param name="sessions"></param>
        private void SetDisplaySessions(SessionSummaryCollection sessions)
        {
            // Only reference identity counts here. Assigning the same instance again does not
            // rebind or resize, even if its contents have changed, and assigning null twice also
            // returns early.
            if (object.ReferenceEquals(sessions, m_SessionsList))
                return; //no change

            m_SessionsList = sessions;

            sessionsGridView.DataSource = m_SessionsList;

            // Measures every cell in every column once per newly assigned collection, so large
            // collections take longer to bind.
            sessionsGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void sessionsGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the column header row gives a RowIndex of -1, and that row has no
            // bound session.
            if (e.RowIndex < 0)
                return;

            //they double-clicked a cell in the row, so we'll take the whole row anyway.
            var row = sessionsGridView.Rows[e.RowIndex];
            var sessionSummary = row.DataBoundItem as ISessionSummary;
            // The event always carries one Id, the Id of the double-clicked row, however many rows
            // are selected.
            OnSessionsOpen(new SelectedItemsEventArgs<Guid>(new[] { sessionSummary.Id }));
        }

        private void sessionsGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var column = sessionsGridView.Columns[e.ColumnIndex];

            // Builds the caption from Product and Application. For example, "Sales" and "Importer"
            // become "Sales Importer". Setting FormattingApplied keeps the grid from formatting
            // the value any further.
            if (object.ReferenceEquals(column, CaptionColumn))
            {
                var sessionSummary = sessionsGridView.Rows[e.RowIndex].DataBoundItem as ISessionSummary;
                e.Value = sessionSummary.Product + " " + sessionSummary.Application;
                e.FormattingApplied = true;
                return;
            }

            if (object.ReferenceEquals(column, severityIconColumn))
            {
                //need to show an icon corresponding to severity
                var sessionSummary = sessionsGridView.Rows[e.RowIndex].DataBoundItem as ISessionSummary;
                Bitmap icon = null;

                // The checks run in order of severity. A crashed session or any critical message
                // shows Critical even when errors or warnings also exist; for example, a crashed
                // session with 0 critical messages and 3 errors still shows Critical. Errors
                // outrank warnings.
                if ((sessionSummary.Status == SessionStatus.Crashed) || (sessionSummary.CriticalCount > 0))
                {
                    icon = Garvatec.Windows.Local.Properties.Resources.Critical;
                }
                else if (sessionSummary.ErrorCount > 0)
                {
                    icon = Garvatec.Windows.Local.Properties.Resources.Error;
                }
                else if (sessionSummary.WarningCount > 0)
                {
                    icon = Garvatec.Windows.Local.Properties.Resources.Warning;
                }

                // When the session has not crashed and all three counts are zero, the unbound icon
                // cell keeps its null value and shows as blank.
                if (icon != null)
                {
                    e.Value = icon;
                    e.FormattingApplied = true;
                }
            }
        }

        /// <summary>
        /// Handling DataError, even with an empty body, stops the grid from showing its default
        /// error dialog for binding or formatting failures.
        /// </summary>
        private void sessionsGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            //mitigates bug in .NET 1.0-2.0
            GC.KeepAlive(e); //turns off the unused warning
        }

        private void sessionsGridView_SelectionChanged(object sender, EventArgs e)
        {
            // No arguments are passed on. Listeners read SelectedItems to get the new selection.
            OnSelectedItemsChanged();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.sessionsGridView = new System.Windows.Forms.DataGridView();
            this.severityIconColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.CaptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StartDateTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CriticalMessagesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ErrorMessagesCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WarningMessagesCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MessagesCountColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.sessionsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // sessionsGridView
            // 
            this.sessionsGridView.AllowUserToAddRows = false;
            this.sessionsGridView.AllowUserToDeleteRows = false;
            this.sessionsGridView.AllowUserToOrderColumns = true;
            this.sessionsGridView.AllowUserToResizeRows = false;
            this.sessionsGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.sessionsGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.sessionsGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.sessionsGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.sessionsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.severityIconColumn,
            this.CaptionColumn,
            this.StartDateTimeColumn,
            this.CriticalMessagesColumn,
            this.ErrorMessagesCount,
            this.WarningMessagesCount,
            this.MessagesCountColumn});
            this.sessionsGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sessionsGridView.Location = new System.Drawing.Point(0, 0);
            this.sessionsGridView.Name = "sessionsGridView";
            this.sessionsGridView.ReadOnly = true;
            this.sessionsGridView.RowHeadersVisible = false;
            this.sessionsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sessionsGridView.Size = new System.Drawing.Size(150, 150);
            this.sessionsGridView.TabIndex = 0;
            this.sessionsGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.sessionsGridView_CellDoubleClick);
            this.sessionsGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.sessionsGridView_CellFormatting);
            this.sessionsGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.sessionsGridView_DataError);
            this.sessionsGridView.SelectionChanged += new System.EventHandler(this.sessionsGridView_SelectionChanged);
            // 
            // severityIconColumn
            // 
            this.severityIconColumn.Frozen = true;
            this.severityIconColumn.HeaderText = "";
            this.severityIconColumn.MinimumWidth = 18;
            this.severityIconColumn.Name = "severityIconColumn";
            this.severityIconColumn.ReadOnly = true;
            this.severityIconColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.severityIconColumn.Width = 18;
            // 
            // CaptionColumn
            // 
            this.CaptionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.CaptionColumn.DataPropertyName = "Caption";
            this.CaptionColumn.Frozen = true;
            this.CaptionColumn.HeaderText = "Application";
            this.CaptionColumn.Name = "CaptionColumn";
            this.CaptionColumn.ReadOnly = true;
            this.CaptionColumn.Width = 84;
            // 
            // StartDateTimeColumn
            // 
            this.StartDateTimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.StartDateTimeColumn.DataPropertyName = "DisplayStartDateTime";
            dataGridViewCellStyle1.Format = "g";
            this.StartDateTimeColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.StartDateTimeColumn.HeaderText = "Started";
            this.StartDateTimeColumn.MinimumWidth = 100;
            this.StartDateTimeColumn.Name = "StartDateTimeColumn";
            this.StartDateTimeColumn.ReadOnly = true;
            // 
            // CriticalMessagesColumn
            // 
            this.CriticalMessagesColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.CriticalMessagesColumn.DataPropertyName = "CriticalCount";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle2.Format = "N0";
            this.CriticalMessagesColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.CriticalMessagesColumn.HeaderText = "Critical";
            this.CriticalMessagesColumn.MinimumWidth = 40;
            this.CriticalMessagesColumn.Name = "CriticalMessagesColumn";
            this.CriticalMessagesColumn.ReadOnly = true;
            // 
            // ErrorMessagesCount
            // 
            this.ErrorMessagesCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ErrorMessagesCount.DataPropertyName = "ErrorCount";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle3.Format = "N0";
            this.ErrorMessagesCount.DefaultCellStyle = dataGridViewCellStyle3;
            this.ErrorMessagesCount.HeaderText = "Errors";
            this.ErrorMessagesCount.MinimumWidth = 40;
            this.ErrorMessagesCount.Name = "ErrorMessagesCount";
            this.ErrorMessagesCount.ReadOnly = true;
            // 
            // WarningMessagesCount
            // 
            this.WarningMessagesCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.WarningMessagesCount.DataPropertyName = "WarningCount";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle4.Format = "N0";
            this.WarningMessagesCount.DefaultCellStyle = dataGridViewCellStyle4;
            this.WarningMessagesCount.HeaderText = "Warnings";
            this.WarningMessagesCount.MinimumWidth = 40;
            this.WarningMessagesCount.Name = "WarningMessagesCount";
            this.WarningMessagesCount.ReadOnly = true;
            // 
            // MessagesCountColumn
            // 
            this.MessagesCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.MessagesCountColumn.DataPropertyName = "MessageCount";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            dataGridViewCellStyle5.Format = "N0";
            this.MessagesCountColumn.DefaultCellStyle = dataGridViewCellStyle5;
            this.MessagesCountColumn.HeaderText = "Messages";
            this.MessagesCountColumn.MinimumWidth = 60;
            this.MessagesCountColumn.Name = "MessagesCountColumn";
            this.MessagesCountColumn.ReadOnly = true;
            // 
            // SessionsListGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sessionsGridView);
            this.Name = "SessionsListGrid";
            ((System.ComponentModel.ISupportInitialize)(this.sessionsGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView sessionsGridView;
        private System.Windows.Forms.DataGridViewImageColumn severityIconColumn;
        /// <summary>
        /// The formatting handler matches this column by reference and replaces its bound "Caption"
        /// value with its own text.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn CaptionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn StartDateTimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CriticalMessagesColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ErrorMessagesCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn WarningMessagesCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn MessagesCountColumn;
    }
} //namespace
