/*
 * A WinForms user control for viewing which patches each client has installed. It loads the client
 * names from SPHandle into a combo box, and choosing a client fills a read-only text box with that
 * client's patches and setup times. The report button checks that Excel is registered, asks where
 * to save, and uses Excel through COM to build a workbook of three sheets from SPHandle data
 * before saving it. DefaultPath is the only state kept between reports. MyTreeNode and MyItem pair
 * a display key with a value, and IISServerState is a standalone enumeration.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
//系统服务和进程管理
using System.ServiceProcess;
using System.DirectoryServices;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Microsoft.Win32;
using System.Xml;

namespace UFIDA.TelnoVo.UserControls
{
	/// <summary>
	/// 查看客户端补丁安装情况的控件。
	/// </summary>
	public class CtrlViewClientSp : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbClient;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtView;
		private System.Windows.Forms.Button btFresh;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// P/Invoke into user32: returns the id of the thread that created the window and writes
		/// the owning process id to lpdwProcessId.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]  
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);  
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Folder the save dialog opens in. It is empty until the first report, then set to My
		/// Documents, and after each save it holds the folder of the last saved file.
		/// </summary>
		private string DefaultPath="";
		/// <summary>
		/// A failure in InitializeComponent is reported in a message box instead of being thrown,
		/// so the control can be created with some child controls never built.
		/// </summary>
		public CtrlViewClientSp()
		{
			try
			{
				// 该调用是 Windows.Forms 窗体设计器所必需的。
				InitializeComponent();
			}
			catch (Exception err)
			{
				MessageBox.Show("初始化ViewClient的过程中出现异常，请重新启动服务！异常信息："+err.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}             

		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception err)
			{
				MessageBox.Show("关闭ViewClient组件的过程中出现异常！异常信息："+err.Message, "自动更新服务端", MessageBoxButtons.OK, MessageBoxIcon.Warning);
	
			}
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlViewClientSp));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbClient = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtView = new System.Windows.Forms.TextBox();
			this.btFresh = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.ForeColor = System.Drawing.Color.Gray;
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(75, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(162, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "客户端查看—>补丁安装情况";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(600, 24);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 11;
			this.label1.Text = "选择要查看的客户端：";
			// 
			// cmbClient
			// 
			this.cmbClient.Location = new System.Drawing.Point(136, 36);
			this.cmbClient.Name = "cmbClient";
			this.cmbClient.Size = new System.Drawing.Size(408, 20);
			this.cmbClient.TabIndex = 12;
			this.cmbClient.SelectedIndexChanged += new System.EventHandler(this.cmbClient_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtView);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(11, 57);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(580, 244);
			this.groupBox1.TabIndex = 13;
			this.groupBox1.TabStop = false;
			// 
			// txtView
			// 
			this.txtView.AcceptsReturn = true;
			this.txtView.BackColor = System.Drawing.Color.White;
			this.txtView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtView.ForeColor = System.Drawing.Color.Black;
			this.txtView.Location = new System.Drawing.Point(2, 7);
			this.txtView.Multiline = true;
			this.txtView.Name = "txtView";
			this.txtView.ReadOnly = true;
			this.txtView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtView.Size = new System.Drawing.Size(574, 233);
			this.txtView.TabIndex = 11;
			// 
			// btFresh
			// 
			this.btFresh.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btFresh.BackgroundImage")));
			this.btFresh.Location = new System.Drawing.Point(550, 34);
			this.btFresh.Name = "btFresh";
			this.btFresh.Size = new System.Drawing.Size(40, 22);
			this.btFresh.TabIndex = 14;
			this.btFresh.Text = "刷新";
			this.btFresh.Click += new System.EventHandler(this.btFresh_Click);
			// 
			// button1
			// 
			this.button1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button1.BackgroundImage")));
			this.button1.Location = new System.Drawing.Point(494, 304);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(96, 23);
			this.button1.TabIndex = 15;
			this.button1.Text = "生成更新报告";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// CtrlViewClientSp
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cmbClient);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btFresh);
			this.Name = "CtrlViewClientSp";
			this.Size = new System.Drawing.Size(600, 330);
			this.Load += new System.EventHandler(this.CtrlViewClientSp_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting SelectedIndex to 0 raises SelectedIndexChanged, so the first client's patches
		/// appear as soon as the control loads.
		/// </summary>
		private void CtrlViewClientSp_Load(object sender, System.EventArgs e)
		{
			try
			{
				InitCmbClient();
				if(cmbClient.Items.Count > 0)
				{
					cmbClient.SelectedIndex = 0;
				}
			}
			catch(Exception err)
			{
				MessageBox.Show("运行异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// Rebuilds the combo box from SPHandle.GetAllClientName. Failures are thrown again with a
		/// Chinese prefix, and the callers show them in a message box.
		/// </summary>
		private void InitCmbClient()
		{
			try
			{
				cmbClient.Items.Clear();
				UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle spHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
				string temp=spHandle.GetAllClientName();
				// A blank or whitespace-only result leaves the list empty. For example, "pc1|pc2"
				// becomes two items. Split does not trim, so any spaces around a name stay in the
				// item.
				if(temp.Trim().Length > 0)
				{
					string [] clients=temp.Split('|');
					for(int i =0; i < clients.Length; i++)
					{
						this.cmbClient.Items.Add(clients[i]);
					}
				}
			}
			catch(Exception err)
			{
				throw new Exception("获取所有客户端名称的过程中出现异常->"+err.Message);
			}

		}
		private void cmbClient_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Blank names are skipped, so the text box keeps the previous client's lines.
				if(cmbClient.SelectedItem.ToString().Trim()!="")
				{
					UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle spHandle = new UFIDA.TelnoVo.TelnoVoDbAccess.SPHandle();
                          
					UFIDA.TelnoVo.TelnoVoDbAccess.ClientInfoData clientInfo = new UFIDA.TelnoVo.TelnoVoDbAccess.ClientInfoData();
					clientInfo = spHandle.GetClientInfo(cmbClient.SelectedItem.ToString());
					// The result must contain a table named "ClientInfo" with spname and setuptime
					// columns. If it does not, the lookup throws and the catch below shows the
					// error.
					int infoCount=clientInfo.Tables["ClientInfo"].Rows.Count;

					// The previous client's text is cleared even when this client has no rows.
					txtView.Text="";
					if(infoCount > 0)
					{
						for(int i =0;i < infoCount; i++)
						{
							string temp = "";							
							// Each row becomes one line, "name<TAB>time\r\n", appended to the text
							// box in the order the table returns the rows.
							temp  = clientInfo.Tables["ClientInfo"].Rows[i]["spname"].ToString().Trim()+"\t"+clientInfo.Tables["ClientInfo"].Rows[i]["setuptime"].ToString().Trim()+"\r\n";
							this.txtView.Text +=temp;
						}
					}				
				}
			}
			catch(Exception err)
			{
				MessageBox.Show("运行异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// Same steps as the Load handler: reload the names from SPHandle, then reselect the first
		/// client.
		/// </summary>
		private void btFresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				InitCmbClient();
				if(cmbClient.Items.Count > 0)
				{
					cmbClient.SelectedIndex = 0;
				}
			}
			catch(Exception err)
			{
				MessageBox.Show("运行异常！异常信息："+err.Message,"自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			CreateUpdateReport();
		}

		/// <summary>
		/// Builds the Excel report. The first sheet, "客户端补丁安装情况", lists each client with its
		/// patches and setup times. The second, "补丁信息", lists each patch with its installing
		/// clients and publish data. The third, "客户端信息", gets a header row only. Every error after
		/// the Excel check ends in one message box.
		/// </summary>
		private void CreateUpdateReport()
		{
			RegistryKey rk;
			try
			{
				// Only whether this class key exists under HKEY_CLASSES_ROOT is used, as the test
				// for an Excel installation. The key is closed at once, and rk is later compared
				// with null only.
				rk=Registry.ClassesRoot.OpenSubKey("CLSID\\{00024500-0000-0000-C000-000000000046}");
				if(rk!=null) rk.Close();
			}
			catch(Exception err)
			{
				MessageBox.Show("请确认是否正确的安装了Microsoft Excel");
				return;
			}

			try
			{
				if(rk==null)
				{
					MessageBox.Show("请确认是否正确的安装了Microsoft Excel");
					return;
				}				
				// The first report starts in the user's My Documents folder. Later reports start
				// wherever the last report was saved.
				if(DefaultPath.Trim().Length < 1)
				{
					DefaultPath=System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}

				object FilePath;
				XmlDocument xmlProductInfo = new XmlDocument();
				string strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\UfProductInfo.xml";
				// Load throws if this file is absent, which ends the report before the save dialog
				// appears.
				xmlProductInfo.Load(strPath);				
				SaveFileDialog saveWeekly=new SaveFileDialog();
				saveWeekly.Filter="Excel文档(*.xls)|*.xls";
				saveWeekly.InitialDirectory=DefaultPath;
				// A fixed date format, so that no culture puts path separators such as '/' into
				// the suggested file name.
				saveWeekly.FileName="客户端补丁更新报告"+System.DateTime.Now.ToString("yyyy-MM-dd");

				if(saveWeekly.ShowDialog()== DialogResult.OK)
				{
					FilePath=saveWeekly.FileName;
				}
				else
				{
					return;
				}

				// Missing.Value fills every optional COM parameter, so Excel applies its own
				// defaults.
				object missing = System.Reflection.Missing.Value;				
				Excel.Application excelApp=new Excel.ApplicationClass();
                
				Excel.Workbook doc = excelApp.Workbooks.Add(missing);
				Excel.Worksheet sheet = null;
				Excel.Range range=null;

				SPHandle sphandleforclient =new SPHandle();
				string Clients=sphandleforclient.GetAllClientName();

				// An empty name string and an empty name array each throw. The throw skips the
				// save, so no file is written.
				if(Clients.Trim().Length > 0)
				{
					string[] ClientsArray=Clients.Split('|');
					if(ClientsArray.Length > 0)
					{
						#region 生成客户端名称、补丁名称、安装时间报表
						// All patch rows are fetched once. Both sheets then filter this one table
						// in memory with Select instead of querying per client.
						DataSet ds=sphandleforclient.GetClientSPInfo();
						int rowAdd=0;
						int currentRow=0;
						string strRowAdd="";
						ArrayList SPNameList=new ArrayList();
                        
						sheet=(Excel.Worksheet)doc.Sheets.Add(missing,missing,missing,missing);
						sheet.Name="客户端补丁安装情况";
						((Excel.Range)sheet.Cells[1,2]).ColumnWidth=40;
						((Excel.Range)sheet.Cells[1,3]).ColumnWidth=16;
						sheet.get_Range("A1",missing).Value2="客户端";
						sheet.get_Range("B1",missing).Value2="已安装的补丁";
						sheet.get_Range("C1",missing).Value2="安装时间";
						sheet.get_Range("A1",missing).Font.Bold=true;
						sheet.get_Range("B1",missing).Font.Bold=true;
						sheet.get_Range("C1",missing).Font.Bold=true;
						currentRow=1;
						for(int i = 0; i < ClientsArray.Length; i++)
						{
							rowAdd=currentRow+1;
							// Single quotes in the name are doubled for the DataTable filter, so a
							// name like o'brien matches exactly. The rows come back sorted by
							// spname.
							DataRow[] drs=ds.Tables[0].Select("client='"+ClientsArray[i].Trim().Replace("'","''")+"'","spname");
							for(int j=0; j < drs.Length; j++)
							{
								strRowAdd=(currentRow+1).ToString();
								string tempSPName=drs[j]["spname"].ToString().Trim();
								if(!SPNameList.Contains(tempSPName))
								{
									SPNameList.Add(tempSPName);
								}
								sheet.get_Range("B"+strRowAdd,missing).Value2=tempSPName;
								// A setup time is written only when spid is non-empty. Rows
								// without it get a patch name and a blank time cell.
								if(drs[j]["spid"].ToString().Trim().Length > 0)
								{
									sheet.get_Range("C"+strRowAdd,missing).HorizontalAlignment=Excel.XlHAlign.xlHAlignCenter;
									sheet.get_Range("C"+strRowAdd,missing).Value2=drs[j]["setuptime"].ToString().Trim();
								}
								currentRow++;
							}
							// The client cell spans from rowAdd to currentRow only when the client
							// has two or more patch rows. A client with no rows still takes a row
							// of its own for its name. With one row, no merge is needed.
							if(drs.Length == 0)
							{
								currentRow++;
							}
							// Example: currentRow is 1 and a client has 3 rows. rowAdd is 2, rows
							// 2–4 are written, currentRow ends at 4, A2:A4 is merged, and the name
							// goes in A2. With no rows, currentRow and rowAdd are both 2, so
							// nothing is merged.
							if(currentRow > rowAdd )
							{
								range=sheet.get_Range("A"+rowAdd.ToString(),"A"+currentRow.ToString());
								range.MergeCells=true;
							}							
							sheet.get_Range("A"+rowAdd.ToString(),missing).Value2=ClientsArray[i].Trim();
						}
						#endregion 生成客户端名称、补丁名称、安装时间报表
                    
                    
						#region 生成补丁名称、已安装的客户端名称、补丁发布时间、补丁发布描述报表
						// SPNameList holds each distinct patch name seen on the first sheet, so
						// this sheet has one row per patch, in sorted order.
						SPNameList.Sort();
						sheet=(Excel.Worksheet)doc.Sheets.Add(missing,missing,missing,missing);
						sheet.Name="补丁信息";
						((Excel.Range)sheet.Cells[1,1]).ColumnWidth=40;
						((Excel.Range)sheet.Cells[1,2]).ColumnWidth=30;
						((Excel.Range)sheet.Cells[1,3]).ColumnWidth=16;
						((Excel.Range)sheet.Cells[1,4]).ColumnWidth=80;
						sheet.get_Range("A1",missing).Value2="补丁名称";
						sheet.get_Range("B1",missing).Value2="已安装的客户端";
						sheet.get_Range("C1",missing).Value2="发布时间";
						sheet.get_Range("D1",missing).Value2="发布描述";
						sheet.get_Range("A1",missing).Font.Bold=true;
						sheet.get_Range("B1",missing).Font.Bold=true;
						sheet.get_Range("C1",missing).Font.Bold=true;
						sheet.get_Range("D1",missing).Font.Bold=true;
						currentRow=1;
						for(int i = 0; i < SPNameList.Count; i++)
						{
							string clientList="";
							string publishDesc="";
							string publishTime="";
							#region 根据每个补丁名称查询该补丁所被安装的客户端名称、补丁发布时间、补丁发布描述
							// Filtering by patch name and sorting by client gives the order in
							// which client names are joined below.
							DataRow[] drs=ds.Tables[0].Select("spname='"+SPNameList[i].ToString().Trim().Replace("'","''")+"'" ,"client");
							for(int j=0;j<drs.Length; j++)
							{
								// Whole names are looked up in the space-joined, lower-cased list,
								// so a name contained in an already listed one is still added. The
								// entries are added in client order.
								if((clientList+"  ").IndexOf("  "+drs[j]["client"].ToString().Trim().ToLower()+"  ") < 0)
								{
									// Example: with list "  pc1", a second pc1 row is found and
									// skipped, but pc10 is added. The Trim on output removes the
									// leading spaces.
									clientList+="  "+drs[j]["client"].ToString().Trim().ToLower();
								}
								// These values are overwritten on every row, so the publish time
								// and description come from the last row in client order.
								publishDesc=drs[j]["publishdesc"].ToString().Trim();
								publishTime=drs[j]["publishtime"].ToString().Trim();
							}							
							#endregion 根据每个补丁名称查询该补丁所被安装的客户端名称、补丁发布时间、补丁发布描述	
							strRowAdd=(currentRow+1).ToString();
							sheet.get_Range("A"+strRowAdd,missing).Value2=SPNameList[i].ToString().Trim();
							sheet.get_Range("B"+strRowAdd,missing).Value2=clientList.Trim();
							sheet.get_Range("C"+strRowAdd,missing).HorizontalAlignment=Excel.XlHAlign.xlHAlignCenter;
							sheet.get_Range("C"+strRowAdd,missing).Value2=publishTime;
							sheet.get_Range("D"+strRowAdd,missing).Value2=publishDesc;
							currentRow++;
						}
						#endregion 生成补丁名称、已安装的客户端名称、补丁发布时间、补丁发布描述报表
						#region 生成客户端信息报表表头

						sheet=(Excel.Worksheet)doc.Sheets.Add(missing,missing,missing,missing);
						sheet.Name="客户端信息";
						((Excel.Range)sheet.Cells[1,3]).ColumnWidth=25;
						((Excel.Range)sheet.Cells[1,4]).ColumnWidth=25;
						((Excel.Range)sheet.Cells[1,5]).ColumnWidth=50;
						((Excel.Range)sheet.Cells[1,6]).ColumnWidth=50;
						sheet.get_Range("A1",missing).Value2="客户端";
						sheet.get_Range("B1",missing).Value2="U8版本";
						sheet.get_Range("C1",missing).Value2="U8安装路径";
						sheet.get_Range("D1",missing).Value2="U8安装语言";
						sheet.get_Range("E1",missing).Value2="U8安装模块";
						sheet.get_Range("F1",missing).Value2="客户端订阅模块";
						sheet.get_Range("A1",missing).Font.Bold=true;
						sheet.get_Range("B1",missing).Font.Bold=true;
						sheet.get_Range("C1",missing).Font.Bold=true;
						sheet.get_Range("D1",missing).Font.Bold=true;
						sheet.get_Range("E1",missing).Font.Bold=true;
						sheet.get_Range("F1",missing).Font.Bold=true;
						currentRow=1;

						#endregion 生成客户端信息报表表头
					}
					else
					{
						throw new Exception("没有连接到该补丁服务器的客户端！");
					}

				}
				else
				{
					throw new Exception("补丁更新服务端无法获得客户端的信息！");
				}
				((Excel.Worksheet)doc.Sheets["Sheet1"]).Delete();
				((Excel.Worksheet)doc.Sheets["Sheet2"]).Delete();
				((Excel.Worksheet)doc.Sheets["Sheet3"]).Delete();
				// The file is saved with shared access mode, in Excel's default format, to the
				// path from the dialog.
				doc.SaveAs(FilePath,missing,missing,missing,missing,missing,Excel.XlSaveAsAccessMode.xlShared,missing,missing,missing,missing);
				doc.Close(missing,missing,missing);

				//释放COM对象以消除EXCEL进程
				try
				{
					// Failures while releasing COM objects are ignored, so the success message
					// still appears after a good save.
					System.Runtime.InteropServices.Marshal.ReleaseComObject((object)sheet);
					System.Runtime.InteropServices.Marshal.ReleaseComObject((object)doc);
					sheet=null;
					doc=null;
				}
				catch
				{
				}

				// The saved file's folder becomes the starting folder for the next report.
				System.IO.FileInfo fi=new FileInfo((string)FilePath);
				DefaultPath=fi.DirectoryName;
				MessageBox.Show("生成补丁更新报告成功！","自动更新服务端",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);


			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message);
			}
		}


	}

	/// <summary>
	/// A tree node carrying a key and a value. The constructor copies the key into Text, but
	/// setting Key later does not change the displayed Text.
	/// </summary>
	class MyTreeNode : TreeNode
	{           
		string sKey;   
		string sValue;  
		public string Key
		{           
			get     
			{
				return sKey;           
			}           
			set       
			{           
				sKey = value;           
			}       
		}       

		public string Value       
		{            
			get          
			{                
				return sValue; 
			}            
			set          
			{                
				sValue = value;            
			}       
		}         
		public MyTreeNode(string key, string val)       
		{
			Text = key; 
			sValue = val;          
			sKey = key;       
		}       

		/// <summary>
		/// Returns the key, not the value.
		/// </summary>
		public override string ToString()       
		{           
			return sKey;      
		}  
	}

	/// <summary>
	/// A key/value pair whose ToString returns the key. A list control with no DisplayMember
	/// therefore shows the key, and Value holds the data behind it.
	/// </summary>
	public class MyItem
	{     
		string sKey; //声明一个字符型的私有变量，作为类的内置字段     
		string sValue;     
		public string Key //公有属性
		{          
			get
			{                
				return sKey;          
			}          
			set
			{                
				sKey = value;          
			}     
		}     

		public string Value     
		{          
			get          
			{                
				return sValue;           
			}          
			set          
			{               
				sValue = value;           
			}     
		}     
		public MyItem(string key, string val)     
		{          
			sKey = key;           
			sValue = val;     
		} //构造方法，在初始化的时候做一些初始化的工作     

		public override string ToString()     
		{           
			return sKey;    
		}  
	}
}

namespace ZALNENOR.Component
{
	/// <summary>
	/// Numbering starts at 1, so default(IISServerState), which is 0, matches no named member.
	/// </summary>
	public enum IISServerState
	{
		Starting = 1,
		Started = 2,
		Stopping = 3,
		Stopped = 4,
		Pausing = 5,
		Paused = 6,
		Continuing = 7
	}         
}
