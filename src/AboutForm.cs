internal sealed class AboutForm : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.PropertyGrid propertyGrid;

	/// <summary>
	/// Shows the given object's properties, alphabetically, in a grid filling the window.
	/// </summary>
	public AboutForm(object selectedObject)
	{
		this.InitializeComponent();
		this.propertyGrid.SelectedObject = selectedObject;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.propertyGrid = new System.Windows.Forms.PropertyGrid();
		base.SuspendLayout();
		this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
		this.propertyGrid.Location = new System.Drawing.Point(0, 0);
		this.propertyGrid.Name = StringTable.Get(-934084186);
		this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
		this.propertyGrid.Size = new System.Drawing.Size(391, 454);
		this.propertyGrid.TabIndex = 0;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(391, 454);
		base.Controls.Add(this.propertyGrid);
		this.Font = new System.Drawing.Font(StringTable.Get(-934084263), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
		this.Name = StringTable.Get(-934084184);
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = StringTable.Get(-934084145);
		base.ResumeLayout(false);
	}
}
