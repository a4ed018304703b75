namespace Sage200_SDK_Orders
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Button buttonPost;
        private System.Windows.Forms.Button buttonQuotes;
        private System.Windows.Forms.Button buttonCredits;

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

        private void InitializeComponent()
        {
            this.buttonConnect = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.buttonPost = new System.Windows.Forms.Button();
            this.buttonQuotes = new System.Windows.Forms.Button();
            this.buttonCredits = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(12, 41);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(169, 60);
            this.buttonConnect.TabIndex = 0;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.ButtonConnect_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(61, 179);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(676, 209);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            // 
            // buttonPost
            // 
            this.buttonPost.Location = new System.Drawing.Point(396, 41);
            this.buttonPost.Name = "buttonPost";
            this.buttonPost.Size = new System.Drawing.Size(171, 60);
            this.buttonPost.TabIndex = 2;
            this.buttonPost.Text = "Post Sales";
            this.buttonPost.UseVisualStyleBackColor = true;
            this.buttonPost.Click += new System.EventHandler(this.ButtonPostSales_Click);
            // 
            // buttonQuotes
            // 
            this.buttonQuotes.Location = new System.Drawing.Point(202, 41);
            this.buttonQuotes.Name = "buttonQuotes";
            this.buttonQuotes.Size = new System.Drawing.Size(171, 60);
            this.buttonQuotes.TabIndex = 3;
            this.buttonQuotes.Text = "Post Quotes";
            this.buttonQuotes.UseVisualStyleBackColor = true;
            this.buttonQuotes.Click += new System.EventHandler(this.ButtonPostQuotes_Click);
            // 
            // buttonCredits
            // 
            this.buttonCredits.Location = new System.Drawing.Point(597, 41);
            this.buttonCredits.Name = "buttonCredits";
            this.buttonCredits.Size = new System.Drawing.Size(171, 60);
            this.buttonCredits.TabIndex = 4;
            this.buttonCredits.Text = "Post Credits";
            this.buttonCredits.UseVisualStyleBackColor = true;
            this.buttonCredits.Click += new System.EventHandler(this.ButtonPostCredits_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.buttonCredits);
            this.Controls.Add(this.buttonQuotes);
            this.Controls.Add(this.buttonPost);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.buttonConnect);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
    }
}
