namespace Trace.VoiceOnDemand.Windows.Controls
{
    partial class Assignments
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.TreeView assignmentList;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            assignmentList = new System.Windows.Forms.TreeView();
            SuspendLayout();
            // 
            // assignmentList
            // 
            assignmentList.CheckBoxes = true;
            assignmentList.Dock = System.Windows.Forms.DockStyle.Fill;
            assignmentList.Location = new System.Drawing.Point(0, 0);
            assignmentList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            assignmentList.Name = "assignmentList";
            assignmentList.Size = new System.Drawing.Size(502, 625);
            assignmentList.TabIndex = 2;
            // 
            // Assignments
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(assignmentList);
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "Assignments";
            Size = new System.Drawing.Size(502, 625);
            ResumeLayout(false);
        }
    }
}
