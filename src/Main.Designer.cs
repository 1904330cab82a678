using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Feed_Viewer
{
	public partial class Main : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView newsList;
		private System.Windows.Forms.ColumnHeader newsTitle;
		private System.Windows.Forms.TextBox newsText;
		private System.Windows.Forms.Label status;
		private System.Windows.Forms.Label optionsDot;
		private System.Windows.Forms.NotifyIcon trayIcon;
		private System.Windows.Forms.ContextMenuStrip trayMenu;
		private System.Windows.Forms.ToolStripMenuItem activateMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
		private System.ComponentModel.BackgroundWorker feedLoader;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.newsList = new System.Windows.Forms.ListView();
			this.newsTitle = new System.Windows.Forms.ColumnHeader();
			this.newsText = new System.Windows.Forms.TextBox();
			this.status = new System.Windows.Forms.Label();
			this.optionsDot = new System.Windows.Forms.Label();
			this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.trayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.activateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.feedLoader = new System.ComponentModel.BackgroundWorker();
			this.trayMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// newsList
			// 
			this.newsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.newsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.newsTitle});
			this.newsList.FullRowSelect = true;
			this.newsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.newsList.Location = new System.Drawing.Point(0, 0);
			this.newsList.MultiSelect = false;
			this.newsList.Name = "newsList";
			this.newsList.Size = new System.Drawing.Size(400, 320);
			this.newsList.TabIndex = 0;
			this.newsList.UseCompatibleStateImageBehavior = false;
			this.newsList.View = System.Windows.Forms.View.Details;
			this.newsList.SelectedIndexChanged += new System.EventHandler(this.newsList_SelectedIndexChanged);
			this.newsList.DoubleClick += new System.EventHandler(this.newsList_DoubleClick);
			// 
			// newsTitle
			// 
			this.newsTitle.Width = 380;
			// 
			// newsText
			// 
			this.newsText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.newsText.Location = new System.Drawing.Point(0, 324);
			this.newsText.Multiline = true;
			this.newsText.Name = "newsText";
			this.newsText.ReadOnly = true;
			this.newsText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.newsText.Size = new System.Drawing.Size(400, 150);
			this.newsText.TabIndex = 1;
			// 
			// status
			// 
			this.status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.status.Location = new System.Drawing.Point(4, 480);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(370, 16);
			this.status.TabIndex = 2;
			// 
			// optionsDot
			// 
			this.optionsDot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.optionsDot.Cursor = System.Windows.Forms.Cursors.Hand;
			this.optionsDot.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12F, System.Drawing.FontStyle.Bold);
			this.optionsDot.Location = new System.Drawing.Point(380, 476);
			this.optionsDot.Name = "optionsDot";
			this.optionsDot.Size = new System.Drawing.Size(18, 22);
			this.optionsDot.TabIndex = 3;
			this.optionsDot.Text = "•";
			this.optionsDot.Click += new System.EventHandler(this.options_Click);
			// 
			// trayIcon
			// 
			this.trayIcon.ContextMenuStrip = this.trayMenu;
			this.trayIcon.Icon = System.Drawing.SystemIcons.Application;
			this.trayIcon.Text = "Feed Viewer";
			// 
			// trayMenu
			// 
			this.trayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.activateMenuItem,
			this.optionsMenuItem,
			this.exitMenuItem});
			this.trayMenu.Name = "trayMenu";
			// 
			// activateMenuItem
			// 
			this.activateMenuItem.Name = "activateMenuItem";
			this.activateMenuItem.Click += new System.EventHandler(this.activate_Click);
			// 
			// optionsMenuItem
			// 
			this.optionsMenuItem.Name = "optionsMenuItem";
			this.optionsMenuItem.Click += new System.EventHandler(this.options_Click);
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Name = "exitMenuItem";
			this.exitMenuItem.Click += new System.EventHandler(this.exit_Click);
			// 
			// feedLoader
			// 
			this.feedLoader.DoWork += new System.ComponentModel.DoWorkEventHandler(this.feedLoader_DoWork);
			this.feedLoader.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.feedLoader_RunWorkerCompleted);
			// 
			// Main
			// 
			this.ClientSize = new System.Drawing.Size(400, 500);
			this.Controls.Add(this.optionsDot);
			this.Controls.Add(this.status);
			this.Controls.Add(this.newsText);
			this.Controls.Add(this.newsList);
			this.Icon = System.Drawing.SystemIcons.Application;
			this.Name = "Main";
			this.Text = "Feed Viewer";
			this.Load += new System.EventHandler(this.main_Load);
			this.Shown += new System.EventHandler(this.main_Shown);
			this.trayMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
