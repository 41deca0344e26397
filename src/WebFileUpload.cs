/*
 * Composite upload control made of a FileUpload, a Button and a status Label. Clicking the button
 * saves the posted file under fileUploadPath when its extension is listed in fileAllowed and its
 * size is within fileAllowedSize kilobytes. It records the file's name, extension, byte size and
 * URL in ViewState-backed properties, and a rejected file leaves them empty. The path, extension
 * list and size limit are plain fields, so they take their declared or markup values on every
 * request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.IO;

using DalvaRix.Common;


namespace DalvaRix.Controls.Web
{
    /// <summary>
    ///带FileUpload组件
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:WebFileUpload  runat=server></{0}:WebFileUpload >"),
    Designer(typeof(ControlsDesigner))
    ]
    public class WebFileUpload : System.Web.UI.WebControls.WebControl, INamingContainer
    {
        /// <summary>
        /// Chooses between a generated name and the client's file name in button1_Click.
        /// </summary>
        private bool _isGenerateName;
        FileUpload seaFileUpload1;
        Button button1;
        Label label1;

        /// <summary>
        /// fileUrl is built by appending the file name to this path, so the path should end with a
        /// slash.
        /// </summary>
        private string _fileUploadPath="~/upload/";
        /// <summary>
        /// Entries are compared by exact string match with the lowercased extension, so they need a
        /// leading dot, lowercase letters and no spaces around the commas.
        /// </summary>
        private string _fileAllowed=".gif,.jpg,.png,.bmp,.doc,.ppt";
        /// <summary>
        /// Compared with the byte size divided by 1024 in button1_Click.
        /// </summary>
        private int _fileAllowedSize = 2048; // 2M

        public override ControlCollection Controls
        {
            get
            {
                // Ensures the three child controls exist before any code reads the collection.
                EnsureChildControls();
                return base.Controls;
            }
        }

        /// <summary>
        /// 设置文件上传路径，例如：~/upload/
        /// </summary>
        [DefaultValue("~/upload/")]
        [Browsable(true)]
        [Description("设置文件上传路径，例如：~/upload/")]
        public string fileUploadPath
        {
            get
            {
                return _fileUploadPath;
            }
            set
            {
                _fileUploadPath = value;
            }
        }

        /// <summary>
        /// 设置上传文件允许的格式，例如：.gif, .jpg, .png, .bmp，.doc，.ppt
        /// </summary>
        [DefaultValue(".gif, .jpg, .png, .bmp，.doc，.ppt")]
        [Description("设置上传文件允许的格式，例如：.gif, .jpg, .png, .bmp，.doc，.ppt")]
        [Browsable(true)]
        public string fileAllowed
        {
            get
            {
                return _fileAllowed;
            }
            set
            {
                _fileAllowed = value;
            }
        }

        /// <summary>
        /// 设置上传文件允许的大小，单位为KB
        /// </summary>
        [Browsable(true)]
        [Description("设置上传文件允许的大小，单位为KB")]
        [DefaultValue("~/upload/")]
        public int fileAllowedSize
        {
            get
            {
                return _fileAllowedSize;
            }
            set
            {
                _fileAllowedSize = value;
            }
        }

        /// <summary>
        /// 是否自动生成文件名，默认为false
        /// </summary>
        [Browsable(true)]
        [Description("是否自动生成文件名，默认为false")]
        [DefaultValue(false)]
        public bool isGenerateName
        {
            get
            {
                return _isGenerateName;
            }
            set
            {
                _isGenerateName = value;
            }
        }

        /// <summary>
        /// 上传文件的相对路径，例如：~/upload/log.gif
        /// </summary>
        [Browsable(false)]
        [Description("上传文件的相对路径，例如：~/upload/log.gif")]
        public string fileUrl
        {
            get
            {
                if (this.ViewState["fileUrl"] != null)
                {
                    return this.ViewState["fileUrl"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this.ViewState["fileUrl"] = value;
            }
        }

        /// <summary>
        /// 上传文件的格式，例如：.gif
        /// </summary>
        [Browsable(false)]
        [Description("上传文件的格式，例如：.gif")]
        public string fileType
        {
            get
            {
                if (this.ViewState["fileType"] != null)
                {
                    return this.ViewState["fileType"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this.ViewState["fileType"] = value;
            }
        }

        /// <summary>
        /// 上传文件的大小，单位为byte
        /// </summary>
        [Browsable(false)]
        [Description("上传文件的大小，单位为byte")]
        public int fileSize
        {
            get
            {
                // The size is stored in ViewState as a string and parsed back; it is 0 when no
                // file has been accepted.
                if (this.ViewState["fileSize"] != null)
                {
                    return Convert.ToInt32(this.ViewState["fileSize"].ToString());
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                this.ViewState["fileSize"] = value.ToString();
            }
        }

        /// <summary>
        /// 上传文件的名称，例如:logo.gif
        /// </summary>
        [Browsable(false)]
        [Description("上传文件的名称，例如:logo.gif")]
        public string fileName
        {
            get
            {
                if (this.ViewState["fileName"] != null)
                {
                    return this.ViewState["fileName"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this.ViewState["fileName"] = value;
            }
        }


        /// <summary>
        /// Because the class is an INamingContainer, child ids are prefixed with this control's id,
        /// so several instances can share a page.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            //FileUpload
            seaFileUpload1 = new System.Web.UI.WebControls.FileUpload();
            seaFileUpload1.ID = "SeaFileUpload1";
            this.Controls.Add(seaFileUpload1);

            //Button
            button1 = new System.Web.UI.WebControls.Button();
            button1.ID = "Button1";
            button1.Text = "上传";
            // The handler is attached each time the children are created, so the button's postback
            // reaches button1_Click.
            button1.Click += new EventHandler(button1_Click);
            this.Controls.Add(button1);

            //Label
            label1 = new System.Web.UI.WebControls.Label();
            label1.ID = "Label1";
            this.Controls.Add(label1);

        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            // Only the three children are rendered, inside the control's own tag.
            seaFileUpload1.RenderControl(output);
            button1.RenderControl(output);
            label1.RenderControl(output);
        }

        protected void button1_Click(Object sender, EventArgs e)
        {
            bool flag = false;

            // The folder is created on demand, even when no file was posted.
            string upload_path = HttpContext.Current.Server.MapPath(fileUploadPath);
            DirectoryInfo di = new DirectoryInfo(upload_path);
            if (!di.Exists)
            {
                di.Create();
            }

            if (seaFileUpload1.HasFile)
            {
                // Lowercasing lets an uploaded ".JPG" match ".jpg" in fileAllowed.
                string filetype = System.IO.Path.GetExtension(seaFileUpload1.FileName).ToLower();
                //生成文件名
                if (isGenerateName)
                {
                    // A generated name keeps only the extension from the client's file name.
                    fileName = StrFormat.GeneratePK() + filetype;
                }
                else
                {
                    // GetFileName removes any directory part that the client may include in the
                    // name.
                    fileName = System.IO.Path.GetFileName(seaFileUpload1.FileName);
                }

                // These properties are set before validation and cleared below if the file is
                // rejected.
                fileType = filetype;
                fileSize = seaFileUpload1.PostedFile.ContentLength;
                fileUrl = fileUploadPath + fileName;

                string[] fa_list = fileAllowed.Split(',');

                for (int i = 0; i < fa_list.Length; i++)
                {
                    if (filetype == fa_list[i])
                    {
                        flag = true;
                    }
                }

                // Integer division truncates: with the 2048 KB default, a file of 2,098,175 bytes
                // (2048 after division) passes, while one of 2,098,176 bytes (2049) is rejected.
                if (fileSize / 1024 > this.fileAllowedSize)
                {
                    flag = false;
                }

                //不保存的文件不留下其信息
                if (!flag)
                {
                    fileName = string.Empty;
                    fileType = string.Empty;
                    fileSize = 0;
                    fileUrl = string.Empty;
                }
            }

            if (flag)
            {
                // Saves to the mapped folder under fileName; the label text is the only feedback
                // to the user.
                seaFileUpload1.SaveAs(upload_path + fileName);
                label1.Text = "上传成功";
            }
            else
            {
                // Reached both for a rejected file and when no file was posted.
                label1.Text = "上传失败，格式或大小不允许";
            }
        }

    }
}
