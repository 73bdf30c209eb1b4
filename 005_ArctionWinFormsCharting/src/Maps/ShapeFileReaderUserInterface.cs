/*
 * Dialog for choosing how to read a header file. It derives the header file name from the given
 * file, reads its records through a ShapeFileReader, and lists one chosen field of every record.
 * The user picks that field from titles taken from the first record, and picks a text encoding,
 * which re-reads the file. The caller checks GetHeaderFileOpenOk and then reads the encoding, the
 * selected field index and the selected list texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Shape file reader.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Shape file reader.")]
	internal partial class ShapeFileReaderUserInterface : Form
	{
		/// <summary>
		/// Records from the last read. They are replaced whenever the encoding changes.
		/// </summary>
		private List<ShapeFileHeaderRecord> m_headerRecords;
		private int m_iSelectedHeader;
		/// <summary>
		/// Set only in the constructor. It bounds the loop in UpdateHeaderListBox, including after
		/// later re-reads.
		/// </summary>
		private int m_iHeaderRecords;
		private const string cASCII = @"ASCII";
		private const string cBigEndianUnicode = @"BigEndianUnicode";
		private const string cUnicode = @"Unicode";
		private const string cUTF7 = @"UTF7";
		private const string cUTF8 = @"UTF8";
		private const string cUTF32 = @"UTF32";
		private const string cDefault = @"System default";

		/// <summary>
		/// Starts as UTF8 and is overwritten by OnChangeEncoding when the first combo item is
		/// selected in the constructor.
		/// </summary>
		private System.Text.Encoding Encoding = System.Text.Encoding.UTF8;
		private ShapeFileReader m_reader;

		private string m_strFileNameHeaderFile;
		private bool m_bFileOpenOk;

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="strFileNameHeaderFile">File name.</param>
		/// <param name="strDescriptionTemp">Description.</param>
		public ShapeFileReaderUserInterface(
			string strFileNameHeaderFile,
			string strDescriptionTemp)
		{
			// Load designer-proof components.
			InitializeComponent();

			// Create instance.
			this.m_reader = new ShapeFileReader();

			// Read file name.
			this.m_strFileNameHeaderFile = strFileNameHeaderFile.Substring(0,strFileNameHeaderFile.LastIndexOf(Configuration.Get(11308)))+Configuration.Get(11310);
			// The text box shows the name as passed in, not the derived header file name that is
			// actually read.
			this.textBoxFileName.Text = strFileNameHeaderFile;
			this.textBoxDescription.Text = strDescriptionTemp;

			// Read header file.
			this.m_headerRecords = m_reader.ReadHeaderFile(this.m_strFileNameHeaderFile);

			// A null result leaves m_bFileOpenOk false and the combo boxes empty.
			if(this.m_headerRecords != null)
			{
				// Show header records.
				UpdateHeaderListBox();

				// Update header title combo box.
				this.m_iHeaderRecords = this.m_headerRecords.Count;
				if(0 < this.m_iHeaderRecords)
				{
					if(this.m_headerRecords[0].HeaderTitles != null)
					{
						this.comboBoxHeaderItem.Items.Clear();
						// Field titles come only from the first record, so the combo index is the
						// field index into each record.
						for(int i=0;i<this.m_headerRecords[0].HeaderTitles.Count;i++)
						{
							this.comboBoxHeaderItem.Items.Add(this.m_headerRecords[0].HeaderTitles[i]);
						}
					}
				}
							
				this.comboBoxEncoding.Items.Clear();
				// OnChangeEncoding maps the selected item back to an encoding by comparing these
				// strings.
				this.comboBoxEncoding.Items.Add(Configuration.Get(11299));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11353));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11338));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11330));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11335));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11388));
				this.comboBoxEncoding.Items.Add(Configuration.Get(11378));
				// The header item list is empty when there are no records or no titles, so no
				// index is selected then.
				if (0 < this.comboBoxHeaderItem.Items.Count) this.comboBoxHeaderItem.SelectedIndex = 0;
				// Setting SelectedIndex from -1 raises SelectedIndexChanged, so OnChangeEncoding
				// runs and re-reads the file. The earlier UpdateHeaderListBox call ran while
				// m_iHeaderRecords was still zero, so the list box is first filled by these index
				// changes.
				this.comboBoxEncoding.SelectedIndex = 0;
				this.m_bFileOpenOk = true;
			}
		}

		/// <summary>
		/// File open ok.
		/// </summary>
		/// <returns>Opened ok.</returns>
		public bool GetHeaderFileOpenOk()
		{
			return this.m_bFileOpenOk;
		}

		/// <summary>
		/// Encoding.
		/// </summary>
		/// <returns>Encoding.</returns>
		public System.Text.Encoding GetHeaderEncoding()
		{
			return this.Encoding;
		}

		/// <summary>
		/// Gets selected header items.
		/// </summary>
		/// <returns>Header items.</returns>
		public List<string> GetHeaderItems()
		{
			// Collects the text of each selected row. The list is empty when nothing is selected.
			List<string> listRet = new List<string>();
			if(0 < this.listBoxHeaderContents.SelectedIndices.Count)
			{
				foreach(int j in this.listBoxHeaderContents.SelectedIndices)
				{
					listRet.Add(this.listBoxHeaderContents.Items[j].ToString());
				}
			}
			return listRet;
		}

		/// <summary>
		/// Gets selected header.
		/// </summary>
		/// <returns>Header.</returns>
		public int GetHeader()
		{
			return this.m_iSelectedHeader;
		}

		private void UpdateHeaderListBox()
		{
			this.listBoxHeaderContents.Items.Clear();
			if(this.m_headerRecords != null)
			{
				for(int i=0;i<this.m_iHeaderRecords;i++)
				{
					// Field bytes are decoded as UTF8 here, independent of the Encoding field. The
					// chosen encoding only takes effect through the reader's re-read.
					this.listBoxHeaderContents.Items.Add(System.Text.Encoding.UTF8.GetString(this.m_headerRecords[i].Record[this.m_iSelectedHeader]));
				}
			}
		}

		private void OnChangeHeader(object sender, EventArgs e)
		{
			this.m_iSelectedHeader = this.comboBoxHeaderItem.SelectedIndex;
			UpdateHeaderListBox();
		}

		private void OnChangeEncoding(object sender, EventArgs e)
		{
			// Update encoding.
			string strSelected = comboBoxEncoding.SelectedItem.ToString();
			// A selection that matches no configured name leaves Encoding unchanged.
			if(strSelected == Configuration.Get(11361))
			{
				Encoding = System.Text.Encoding.ASCII;
			}
			else if(strSelected == Configuration.Get(11367))
			{
				Encoding = System.Text.Encoding.BigEndianUnicode;
			}
			else if(strSelected == Configuration.Get(21384))
			{
				Encoding = System.Text.Encoding.Unicode;
			}
			else if(strSelected == Configuration.Get(21376))
			{
				Encoding = System.Text.Encoding.UTF7;
			}
			else if(strSelected == Configuration.Get(21381))
			{
				Encoding = System.Text.Encoding.UTF8;
			}
			else if(strSelected == Configuration.Get(21434))
			{
				Encoding = System.Text.Encoding.UTF32;
			}
			else if(strSelected == Configuration.Get(21424))
			{
				Encoding = System.Text.Encoding.Default;
			}

			// Update reader.
			this.m_reader.m_encoding = Encoding;

			// Update header.
			this.m_headerRecords = m_reader.ReadHeaderFile(this.m_strFileNameHeaderFile);
			// Refreshes the list box from the re-read records, using the current field index.
			UpdateHeaderListBox();
		}
	}
}
