/*
 * Drives the ExportForms wizard through two whole runs, one by category and one by property, then
 * checks the XML files written to a temporary project folder and the choices left in CommonData.
 * xUnit makes a new instance for each test, so each test gets its own folder, which Dispose
 * deletes along with the form and any web listener. Controls are reached through private field
 * names by reflection, so renaming one in ExportForms makes these tests fail only when they run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml;
using RevitExporter._04_Data;
using RevitExportUSX;
using VEWizardUI.Wizard;
using Xunit;

namespace RevitExporter.Tests
{
    // The wizard is opened with ShowDialog, as Execute opens it, and driven from a timer through its Next button;
    // each modal window met meanwhile is closed by a second timer and counted.
    public class ExportFormsTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string m_out;
        ExportForms m_form;
        HttpListener m_web;

        public ExportFormsTests()
        {
            m_out = Path.Combine(m_dir, "proj");
            Directory.CreateDirectory(m_out);
        }

        public void Dispose()
        {
            m_form?.Dispose();
            m_web?.Close();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// GetField gives null for a name that is not a private instance field, so a wrong name
        /// ends in a NullReferenceException rather than a clear message.
        /// </summary>
        T F<T>(string name) => (T)typeof(ExportForms).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_form);
        Wizard MyWizard => F<Wizard>("MyWizard");
        /// <summary>
        /// Clicks Next and asserts how many modal windows appeared, 0 by default.
        /// </summary>
        void Next(int messages = 0) => Assert.Equal(messages, Modal(MyWizard.NextButton.PerformClick));
        void Click(string button) => F<Button>(button).PerformClick();
        /// <summary>
        /// Output files are named after the output folder, so Xml(".af") loads proj/proj.af inside
        /// the temporary folder.
        /// </summary>
        XmlDocument Xml(string ext) { var d = new XmlDocument(); d.Load(Path.Combine(m_out, "proj" + ext)); return d; }

        // Shows the wizard modally, runs steps once it is up, closes it if they leave it open; returns its result.
        DialogResult Run(CommonData data, Action steps)
        {
            m_form = new ExportForms(data);
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Stopped before the steps run, because the steps open nested message loops in
                // which this timer would otherwise tick again and re-enter.
                timer.Stop();
                // An exception escaping a Tick handler would go to WinForms' own exception
                // handling instead of the test, so it is kept here and rethrown with its stack
                // trace once ShowDialog has returned.
                try { steps(); } catch (Exception ex) { failure = ex; }
                // Closing a modal form that has no DialogResult yields Cancel, so steps that stop
                // early fail the OK assertion instead of hanging the test.
                if (m_form.Visible) m_form.Close();
            };
            timer.Start();
            DialogResult result = m_form.ShowDialog();
            timer.Dispose();
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            return result;
        }

        // Runs act; each modal window that opens meanwhile is answered (closed by default); returns how many there were.
        internal static int Modal(Action act, Action<Form> answer = null)
        {
            int seen = 0;
            // A WinForms timer ticks on the UI thread, and act also runs there, so ticks come only
            // while act is blocked in a dialog's message loop; if act opens nothing, no tick runs
            // and the count is 0.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The most recently opened modal form is the dialog on top, not the wizard beneath
                // it, which is also modal.
                Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (modal == null) return;
                seen++;
                // The timer keeps ticking for as long as act runs, so an answer that leaves the
                // dialog open makes it count again 50 ms later.
                if (answer == null) modal.Close(); else answer(modal);
            };
            timer.Start();
            act();
            timer.Dispose();
            return seen;
        }

        // Serves body to GET and HEAD on this machine until disposed; url is its address.
        static HttpListener Serve(byte[] body, out string url)
        {
            // Binding port 0 lets the system choose a free port, which is then released so
            // HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // A background thread, so it cannot keep the test process alive; GetContext throws
            // once Dispose closes the listener, which ends the loop.
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = server.GetContext();
                        // A HEAD request gets only the status and headers.
                        if (c.Request.HttpMethod == "GET") c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }   // stopped
            }) { IsBackground = true }.Start();
            return server;
        }

        [Fact]
        public void ByCategoryRunWritesFilesAndReplacements()
        {
            // Red and green are the wall's two colours and start out mapped to themselves; blue is
            // the replacement picked on the texture page.
            Color red = Color.FromArgb(200, 0, 0), blue = Color.FromArgb(0, 0, 200), green = Color.FromArgb(0, 200, 0);
            string oldTex = Path.Combine(m_dir, "old.png"), newTex = Path.Combine(m_dir, "new.png"), webTex;
            // A real 2×2 PNG, so the texture grid can load a preview; new.png is never created,
            // and only its path is typed into the grid.
            new Bitmap(2, 2).Save(oldTex, ImageFormat.Png);
            var wall = new CategoryInfo("墙");
            wall.AddParamInfo("名称");
            wall.AddParamInfo("结构材质属性名");
            wall.AddParamInfo("长(m)");
            wall.m_colorLst.Add(red);
            wall.m_colorLst.Add(green);
            wall.m_textureSet.Add(oldTex, oldTex);
            var data = new CommonData();
            data.AddCategoryInfo(wall);
            // 门 has no properties and is left unticked, which IsExport("门") checks after the run.
            data.AddCategoryInfo(new CategoryInfo("门"));
            data.m_oldColorAndNewColor.Add(red, red);
            data.m_oldColorAndNewColor.Add(green, green);
            // The same PNG bytes are served over HTTP, so the texture page must also show a
            // picture for a web path.
            m_web = Serve(File.ReadAllBytes(oldTex), out webTex);
            wall.m_textureSet.Add(webTex, webTex);
            Assert.Equal(DialogResult.OK, Run(data, () =>
            {
                // Leaves the first page at its defaults, which are checked afterwards as
                // TYPE_CATEGORY and FILE_USX.
                Next();
                var categories = F<DataGridView>("dataGridViewCategory");
                // With no category ticked, Next must show one message and keep PageFamily up.
                foreach (DataGridViewRow row in categories.Rows) row.Cells[1].Value = false;
                Next(1);   // 至少选择一个
                Assert.True(F<WizardPage>("PageFamily").Visible);
                categories.Rows[0].Cells[1].Value = true;
                categories.Rows[0].Cells[2].Value = true;
                Next();
                // Selects every wall property; the .af check lists all three.
                Click("btnSelectAll");
                Next();
                var textures = F<DataGridView>("TextureAndColordataGridView");
                Assert.IsAssignableFrom<Image>(textures.Rows[1].Cells[1].Value);   // the web texture's picture
                // what the colour and file dialogs of PageFile put in the grids; 清空 takes green's back
                var colors = F<DataGridView>("dataGridViewColor");
                colors.Rows[1].Cells[2].Style.BackColor = blue;
                colors.Rows[1].Cells[2].Tag = blue.ToArgb();
                F<ComboBox>("cbxReplaceType").SelectedIndex = 1;
                Click("btnClaear");
                colors.Rows[0].Cells[2].Style.BackColor = blue;
                colors.Rows[0].Cells[2].Tag = blue.ToArgb();
                // Becomes 墙's path for old.png, both in the .texture file and through
                // GetTexturePath.
                textures.Rows[0].Cells[2].Value = newTex;
                Next();
                var names = F<DataGridView>("dataGridView1");
                // The suggested names: the long name cut down to five characters, and 长(m) without
                // its brackets.
                Assert.Equal("结构材质属", names.Rows[0].Cells[1].Value);
                Assert.Equal("长m", names.Rows[1].Cells[1].Value);
                Next(1);   // 15 bytes: too long
                // After the suggested name is refused, an empty name is refused too, again with
                // one message, and PageShpName stays up.
                names.Rows[0].Cells[1].Value = "";
                Next(1);
                Assert.True(F<WizardPage>("PageShpName").Visible);
                // 材质 is accepted and becomes the rename of 结构材质属性名 in the .rn file and in
                // m_invalidPropNameSet, while 长m is kept as suggested.
                names.Rows[0].Cells[1].Value = "材质";
                Next();
                Next();
                // Read back afterwards as BigNumX 1.5.
                F<TextBox>("txtBigNumX").Text = "1.5";
                F<TextBox>("txtOutPutPath").Text = m_out;
                // The last Next finishes the wizard with OK, which Run returns.
                Next();
            }));

            Assert.Equal(new[] { "墙" }, Xml(".bimprj").SelectNodes("/bimproject/family").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal(new[] { "名称", "结构材质属性名", "长(m)" }, Xml(".af").SelectNodes("/Xml/Category[@Name='墙']/Property").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("材质", Xml(".rn").SelectSingleNode("//Property[PropertyOldName='结构材质属性名']/PropertyNewName").InnerText);
            Assert.Equal(newTex, Xml(".texture").SelectSingleNode("//Category[@Name='墙']/TexturePath[@OldPath='" + oldTex + "']").InnerText);
            Assert.Equal(EXPORT_TYPE.TYPE_CATEGORY, data.m_exportType);
            Assert.Equal(EXPORT_FILE_TYPE.FILE_USX, data.m_exportFileType);
            Assert.Equal(m_out, data.m_exportPath);
            Assert.True(data.IsExport("墙", "结构材质属性名"));
            Assert.False(data.IsExport("门"));
            Assert.Equal("材质", data.m_invalidPropNameSet["结构材质属性名"]);
            Assert.Equal("长m", data.m_invalidPropNameSet["长(m)"]);
            Assert.Equal(blue, data.m_oldColorAndNewColor[red]);
            Assert.Equal(green, data.m_oldColorAndNewColor[green]);
            Assert.Equal(newTex, data.GetTexturePath("墙", oldTex));
            Assert.Equal(1.5, data.BigNumX);
        }

        [Fact]
        public void ByPropertyRunWritesLevelsAndValueMap()
        {
            // LevelName is static, so it is reset here to keep this test independent of earlier
            // ones. Its order fixes which word of m_surPropWords each level reads: 系统_楼层, for
            // example, reads index 3.
            PropertyLevel.LevelName.Clear();
            PropertyLevel.LevelName.AddRange(new[] { "专业", "系统", "楼层", "系统_楼层" });
            var data = new CommonData();
            var wall = new CategoryInfo("墙");
            wall.AddParamInfo("专业");
            wall.AddParamInfo("系统");
            data.AddCategoryInfo(wall);
            data.dicpublicprop.Add("专业", 0);
            data.dicpublicprop.Add("系统", 0);
            data.dicpublicprop.Add("系统_楼层", 0);
            // Two assemblies whose words follow LevelName's order.
            foreach (var words in new[] { new[] { "建筑", "给水", "1F", "给水_1F" }, new[] { "结构", "排水", "2F", "排水_2F" } })
            {
                var pa = new PropAssembly();
                pa.m_surPropWords.AddRange(words);
                data.m_propAssemblySet.Add(pa);
            }
            Assert.Equal(DialogResult.OK, Run(data, () =>
            {
                // Index 1 selects export by property, checked afterwards as TYPE_PROPERTY.
                F<ComboBox>("comboBoxExportType").SelectedIndex = 1;
                Next();
                var level1 = F<ComboBox>("comboBoxLevel1");
                F<ComboBox>("comboBoxLevel2").SelectedItem = "系统";
                level1.SelectedItem = "专业";
                F<ComboBox>("comboBoxLevel3").SelectedItem = "系统_楼层";   // the values of 系统 and 楼层 joined
                Click("btnOK");
                // Each row joins one value per chosen level with slashes; for the first assembly
                // these are its words 0, 1 and 3.
                Assert.Equal("建筑/给水/给水_1F", F<DataGridView>("dataGridViewSpacitalSet").Rows[0].Cells[0].Value);
                Assert.True(MyWizard.NextEnabled);
                level1.SelectedIndex = -1;   // 二级 without 一级
                Assert.False(MyWizard.NextEnabled);
                level1.SelectedItem = "专业";
                Assert.True(MyWizard.NextEnabled);
                // Six rows, for three levels with two distinct values each; only 建筑 gets a new
                // name before the given button is pressed.
                Action<Form, string> map = (f, button) =>
                {
                    var grid = f.Controls.OfType<DataGridView>().Single();
                    Assert.Equal(6, grid.RowCount);
                    grid.Rows.Cast<DataGridViewRow>().Single(r => "建筑".Equals(r.Cells[1].Value)).Cells[2].Value = "JZ";
                    f.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
                };
                // Cancel must leave dicUserSelectProp empty; OK then stores only the one named
                // value, as the last two assertions check.
                Assert.Equal(1, Modal(() => Click("btnValueMap"), f => map(f, "取消")));
                Assert.Empty(data.dicUserSelectProp);
                Assert.Equal(1, Modal(() => Click("btnValueMap"), f => map(f, "确定")));
                // Ticking column 2 on the first row and column 3 on the second gives
                // m_structureProp 1 and 2.
                F<DataGridView>("dataGridViewSpacitalSet").Rows[0].Cells[2].Value = true;   // 建筑/给水/给水_1F 地下
                F<DataGridView>("dataGridViewSpacitalSet").Rows[1].Cells[3].Value = true;   // 结构/排水/排水_2F 室内
                // Passes the remaining pages unchanged before the output path is set.
                Next();
                Next();
                Next();
                Next();
                F<TextBox>("txtOutPutPath").Text = m_out;
                Next();
            }));

            // The chosen levels in the order they were chosen, without 楼层.
            Assert.Equal(new[] { "专业", "系统", "系统_楼层" }, Xml(".fm").SelectNodes("/Xml/LevelGrid/Level").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal(new[] { "建筑", "结构" }, Xml(".fm").SelectNodes("//FieldMap[@Level='0']/Field/@original").Cast<XmlNode>().Select(n => n.Value));
            Assert.NotNull(Xml(".af").SelectSingleNode("/Xml/Category[@Name='墙']"));
            Assert.NotNull(Xml(".rn").SelectSingleNode("/Xml/PropertyList"));
            Assert.Equal(EXPORT_TYPE.TYPE_PROPERTY, data.m_exportType);
            Assert.Equal(new[] { "建筑", "给水", "给水_1F" }, data.m_propAssemblySet[0].m_desPropWords);
            Assert.Equal(new[] { 1, 2 }, data.m_propAssemblySet.Select(pa => pa.m_structureProp));
            Assert.Equal("JZ", data.dicUserSelectProp["专业"].Single(kv => kv.Key == "建筑").Value);
            Assert.Single(data.dicUserSelectProp);
        }
    }
}
