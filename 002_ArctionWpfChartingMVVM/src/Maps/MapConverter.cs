using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Map container.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Map container.")]
	public class MapConverter
	{
		#region // enums

		/// <summary>
		/// Map layer subtype.
		/// </summary>
		[Description("Map layer subtype.")]
		internal enum MapFileType
		{
			/// <summary>
			/// Point data.
			/// </summary>
			[Description("Point data.")]
			Point = 0,

			/// <summary>
			/// Line data.
			/// </summary>
			[Description("Line data.")]
			Line = 1,

			/// <summary>
			/// Area data.
			/// </summary>
			[Description("Area data.")]
			Area = 2
		}

		/// <summary>
		/// Map conversion result.
		/// </summary>
		[Description("Map conversion result.")]
		public enum ConversionResult
		{
			/// <summary>
			/// OK.
			/// </summary>
			[Description("OK.")]
			OK = 0,

			/// <summary>
			/// Canceled by user from wizard.
			/// </summary>
			[Description("Canceled by user from wizard.")]
			Canceled = 1,

			/// <summary>
			/// Invalid layer index.
			/// </summary>
			[Description("Invalid layer index.")]
			InvalidLayerIndex = 2,

			/// <summary>
			/// SHP file not found.
			/// </summary>
			[Description("SHP file not found.")]
			SHPFileNotFound = 3,

			/// <summary>
			/// XML configuration file not found.
			/// </summary>
			[Description("XML configuration file not found.")]
			ConfigurationFileNotFound = 4,

			/// <summary>
			/// SHP file empty.
			/// </summary>
			[Description("SHP file empty.")]
			SHPFileEmpty = 5,

			/// <summary>
			/// SHP file content and XML configuration file does not match.
			/// </summary>
			[Description("SHP file content and XML configuration file does not match.")]
			SHPConfigurationMismatch = 6,

			/// <summary>
			/// Unauthorized access.
			/// </summary>
			[Description("Unauthorized access.")]
			SHPUnauthorizedAccess = 7,

			/// <summary>
			/// Access limited to file.
			/// </summary>
			[Description("Access limited to file.")]
			SHPAccessLimited = 8,

			/// <summary>
			/// User has not selected any files from file selection dialog.
			/// </summary>
			[Description("User has not selected any files from file selection dialog.")]
			NoSelectedFiles = 9,

			/// <summary>
			/// Map file not compatible with this version of control.
			/// </summary>
			[Description("Map file not compatible with this version of control.")]
			FileVersionNotSupported = 10
		}

		/// <summary>
		/// Map conversion progress indication.
		/// </summary>
		[Description("Map conversion progress indication.")]
		public enum ConversionProgress
		{
			/// <summary>
			/// Map conversion is running.
			/// </summary>
			[Description("Map conversion is running.")]
			Running = 0,

			/// <summary>
			/// Map conversion is done.
			/// </summary>
			[Description("Map conversion is done.")]
			Done = 1,

			/// <summary>
			/// Map conversion was canceled.
			/// </summary>
			[Description("Map conversion was canceled.")]
			Canceled = 2,

			/// <summary>
			/// Map conversion is aborted. See Status field in the event for more details.
			/// </summary>
			[Description("Map conversion is aborted. See Status field in the event for more details.")]
			Aborted = 3

		}


		#endregion

		/// <summary>
		/// Parameters passed to the SHP file conversion thread.
		/// </summary>
		private struct CreateLayers
		{
			public string[] selectedFiles;
			public string[] layerNames;
			public MapLayer.LayerType[] layerType;
			public int layerCount;
			public Stream outputStream;
			public string outputFileName;
			public XmlWriter configWriter;
		}

		// wait for the conversion thread to finish
		bool copyWriter;
		/// <summary>
		/// Result of the conversion.
		/// </summary>
		internal ConversionResult result;
		/// <summary>
		/// The additional information related to result.
		/// </summary>
		internal string resultInfo = "";
		/// <summary>
		/// File path of the converted map file.
		/// </summary>
		internal string copyFileName;
		/// <summary>
		/// Indicates if the converted file is a temporary file.
		/// </summary>
		internal bool tmpCopyFile;
		[NonSerialized]
		private int conversionCounter;
		// these are not serialized

		// tmp file to which the file has been written.
		[NonSerialized]
		string fileName;

		/// <summary>
		/// Start time of the current progress interval, in ticks. It is reset at the start of each
		/// binary write and after each progress event.
		/// </summary>
		[NonSerialized]
		long ticks = DateTime.Now.Ticks;

		#region // events

		/// <summary>
		/// Conversion state changed event handler.
		/// </summary>
		public delegate void ConversionStateChangedEventHandler(object sender, ConversionStateChangedEventArgs e);

		/// <summary>
		/// Occurs when the state of the map conversion changes.
		/// </summary>
		[Description("Occurs when the state of the map conversion changes.")]
		[field: NonSerialized]
		public event ConversionStateChangedEventHandler ConversionStateChanged;

		#endregion

		/// <summary>
		/// Constructs instance of MapConverter.
		/// </summary>
		public MapConverter(bool waitConversion)
		{
			copyWriter = waitConversion;
		}

		#region // general main level methods

		/// <summary>
		/// Converts file from SHP's to internal format. All settings are read from configuration file.
		/// </summary>
		/// <param name="fileName">Path to the file from where the map should be converted.</param>
		/// <param name="configurationFile">Path to the configuration file which includes data how to convert the map.</param>
		public void ConvertFromFile(String fileName, String configurationFile)
		{
			Convert(fileName, configurationFile);
		}

		/// <summary>
		/// Opens converted file as filestream.
		/// Returns null if stream could not be created in which
		/// case converter.result and converter.resultInfo contains more detailed error information.
		/// </summary>
		/// <returns>The converted file as FileStream.</returns>
		public FileStream GetConvertedMap()
		{
			// Opens the file last produced by this instance. The call fails if conversion has not
			// run, has failed, or is still running on the worker thread.
			return new FileStream(fileName, System.IO.FileMode.Open);
		}

		/// <summary>
		/// Opens a file selection dialog and waits for user selection. 
		/// If files are selected, shows the file conversion wizard which helps user to
		/// select important data to include to the converted file.
		/// <para>Converted file will be written to temporary file or file select from the wizard.</para>
		/// Converted file can be opened by calling GetConvertedMap method.
		/// <para>After successful conversion, according to operation result your should first check that</para>
		/// <para>if operation was canceled by the user by comparing result variable to ConversionResult.Canceled enumeration.</para>
		/// <para>If it was not canceled, result should be ConversionResult.OK which is checked by comparing result variable to ConversionResult.OK enumeration.</para>
		/// <para>On error situation convertedFile wont be valid and may cause exceptions if opened.</para>
		/// <para>Progress of map conversion can be monitored indirectly by attaching to ConversionStateChanged event.</para>
		/// </summary>
		/// <returns><b>true</b> if file(s) selected and conversion done successfully, <b>false</b> if the files selection was cancelled or conversion error occurs.</returns>
		public bool SelectFilesAndConvert()
		{
			FileSelector fileSelector = new FileSelector();
			if (fileSelector.ShowDialog() == DialogResult.OK)
			{ // files selected
				string[] selectedFiles = fileSelector.SelectedFiles();
				if (selectedFiles.Length == 0)
				{	// nothing selected
					return false;
				}
				// Get copy file name
				if (fileSelector.ConvertedFileName != null && 0 < fileSelector.ConvertedFileName.Length)
				{
					copyFileName = fileSelector.ConvertedFileName;
					tmpCopyFile = false;
				}
				else
				{
					// With no target name chosen, the configuration is written to a new temp file,
					// and tmpCopyFile records this.
					copyFileName = Path.GetTempFileName();
					tmpCopyFile = true;
				}

				// create configuration file
				XmlWriterSettings xmlSettings = new XmlWriterSettings();
				xmlSettings.Indent = true;
				xmlSettings.IndentChars = "\t";

				string[] layerNames = fileSelector.GetLayerNames();
				MapLayer.LayerType[] layerTypes = fileSelector.GetLayerTypes();
				PointDouble2D[] mapReferencePoints = null;
				int layerCount = fileSelector.GetLayerCount();
				string outputDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Arction";

				// create one master configuration file for the selected file
				XmlWriter configWriter = XmlWriter.Create(copyFileName, xmlSettings); 
				// Write xml version
				int XMLVersion = 1;
				configWriter.WriteStartElement("MapConfiguration");
				configWriter.WriteAttributeString("XMLVersion", null, XMLVersion.ToString());
				configWriter.WriteElementString("LayerCount", layerCount.ToString());
				configWriter.WriteElementString("EncodingName", fileSelector.GetSelectedEncoding());

				// Save converted file
				OpenFileDialog saveFileDialog = new OpenFileDialog();
				saveFileDialog.Filter = "LightningChart Map Files (*.lmf)|*.lmf";
				saveFileDialog.Title = "Select converted file location";
				saveFileDialog.CheckFileExists = false;
				saveFileDialog.CheckPathExists = true;
				saveFileDialog.InitialDirectory = outputDirectory;  // when usercontrol is used in design mode none of the current directories can be write only folders, so show save as dialog to user at first.
				saveFileDialog.FileName = "LayerMap.lmf";
				if (saveFileDialog.ShowDialog() == DialogResult.OK )
				{
					// The user's chosen output file. It is disposed by the worker thread when
					// conversion ends.
					FileStream output = File.Create(saveFileDialog.FileName);
					return Convert(selectedFiles, layerNames, layerTypes, mapReferencePoints,
						layerCount, output, fileSelector.GetSelectedEncoding(), configWriter) == ConversionResult.OK;
				} else
				{// save as cancelled from fileSelector
					configWriter.Close();
				}
			}
			return false;
		}

		#endregion

		#region // conversion functions

		/// <summary>
		/// Converts SHP file according to the selections made in the conversion wizard.
		/// Result is written to filestream obtained by calling GetConvertedMap method.
		/// </summary>
		/// <param name="name">Path to the file from where the map should be converted.</param>
		/// <param name="layerIndex">Layer index.</param>
		internal ConversionResult Convert(string name, int layerIndex)
		{
			if (!File.Exists(name))
			{
				return ConversionResult.SHPFileNotFound;
			}

			// create listview from shp content, this gets the file contents into a more user frieldly format.
			FileSelector fileSelector = new FileSelector(name);
			if (fileSelector.ShowDialog() == DialogResult.OK)
			{
				string[] selectedFiles = fileSelector.SelectedFiles();
				if (selectedFiles.Length == 0)
				{
					return ConversionResult.NoSelectedFiles;
				}
				string[] layerNames = fileSelector.GetLayerNames();
				MapLayer.LayerType[] layerTypes = fileSelector.GetLayerTypes();
				PointDouble2D[] mapReferencePoints = null;
				int layerCount = fileSelector.GetLayerCount();
				// Get copy file name
				if (fileSelector.ConvertedFileName != null && 0 < fileSelector.ConvertedFileName.Length)
				{
					copyFileName = fileSelector.ConvertedFileName;
					tmpCopyFile = false;
				}
				else
				{
					copyFileName = Path.GetTempFileName();
					tmpCopyFile = true;
				}

				string outputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Arction" + @"\";

				// create configuration file
				XmlWriterSettings xmlSettings = new XmlWriterSettings();
				xmlSettings.Indent = true;
				xmlSettings.IndentChars = "\t";
				// The worker thread closes configWriter and the output stream when conversion ends.
				XmlWriter configWriter = XmlWriter.Create(copyFileName, xmlSettings);
				{
					// Write xml version 
					int XMLVersion = 1;
					configWriter.WriteStartElement("MapConfiguration");
					configWriter.WriteAttributeString("XMLVersion", null, XMLVersion.ToString());
					configWriter.WriteElementString("LayerCount", layerCount.ToString());
					configWriter.WriteElementString("EncodingName", fileSelector.GetSelectedEncoding());

					// convert into a temporary file as determining the file type is not
					// straigh forward in any case.
					fileName = Path.GetTempFileName();
					FileStream output = File.Create(fileName);
					{
						return Convert(selectedFiles, layerNames, layerTypes, mapReferencePoints,
							layerCount, output, fileSelector.GetSelectedEncoding(), configWriter);
					}
				} // configWriter

			}
			return ConversionResult.Canceled;
		}

		/// <summary>
		/// Convert source file to the destination file using settings in configuration file
		/// </summary>
		/// <param name="fileName">Source file path.</param>
		/// <param name="configurationFile">Map conformation file.</param>
		internal void Convert(string fileName, string configurationFile)
		{
			// parse xml config to get initial info how and where to convert the file.
			XmlReader configReader = null;
			try
			{
				result = ConversionResult.OK;
				resultInfo = "";
				configReader = XmlReader.Create(configurationFile);

				if (configReader.Read())
				{
					ConversionData data = new ConversionData();
					data.sourceFile = fileName;
					// get layer count
					configReader.ReadToFollowing("LayerCount");
					// The layer count is read from the content of the LayerCount element.
					data.layerCount = configReader.ReadElementContentAsInt();

					data.encodingName = GetIntFromConfigFile(configReader, "EncodingName");
					data.outputFileName = GetStringFromConfigFile(configReader, "OutputFileName");

					// skip master node and go straight to layer subtree
					configReader.Read();
					configReader.Read();

					XmlReader layerSubtree = null;
					try
					{
						// read each layer info 
						layerSubtree = configReader.ReadSubtree();
						// Each pass reads one layer subtree in the field order LayerIndex,
						// LayerName, LayerType, Encoding, then one style element. Reads are
						// forward-only, so the order in the file must match.
						while (layerSubtree != null)
						{
							LayerInfo layerInfo = new LayerInfo();
							data.layerInfoCollection.Add(layerInfo);

							layerInfo.layerIndex = GetStringFromConfigFile(layerSubtree, "LayerIndex");
							layerInfo.layerName = GetStringFromConfigFile(layerSubtree, "LayerName");
							layerSubtree.ReadToFollowing("LayerType");
							layerInfo.layerType = (MapLayer.LayerType) Enum.Parse(typeof (MapLayer.LayerType), layerSubtree.ReadString(), true);
							layerInfo.fileEncoding = TextEncodingFromConfigFile(GetStringFromConfigFile(layerSubtree, "Encoding"));

							layerSubtree.Read();
							if (layerInfo.layerType == MapLayer.LayerType.ShapeFile)
							{
								layerSubtree.ReadToFollowing("ShapeStyle");
								if (layerSubtree.NodeType == XmlNodeType.Element)
								{
									GetLayerShapeStyle(layerSubtree, layerInfo);
								}
							}
							else if (layerInfo.layerType == MapLayer.LayerType.River || layerInfo.layerType == MapLayer.LayerType.Road)
							{
								layerSubtree.ReadToFollowing("LineStyle");
								if (layerSubtree.NodeType == XmlNodeType.Element)
								{
									GetLayerLineStyle(layerSubtree, layerInfo);
								}
							} else if (layerInfo.layerType == MapLayer.LayerType.Land || layerInfo.layerType == MapLayer.LayerType.Lake)
							{
								layerSubtree.ReadToFollowing("AreaStyle");
								if (layerSubtree.NodeType == XmlNodeType.Element)
								{
									GetLayerAreaStyle(layerSubtree, layerInfo);
								}
							} else
							{
								// forward reader to the next element
								while (layerSubtree.NodeType != XmlNodeType.Element
								       && layerSubtree.NodeType != XmlNodeType.None)
								{
									layerSubtree.Read();
								}
								if (layerSubtree.Name.Contains("AreaStyle"))
								{
									GetLayerAreaStyle(layerSubtree, layerInfo);
								} else if (layerSubtree.Name.Contains("LineStyle"))
								{
									GetLayerLineStyle(layerSubtree, layerInfo);
								} else if (layerSubtree.Name.Contains("ShapeStyle"))
								{
									GetLayerShapeStyle(layerSubtree, layerInfo);
								}
							}
							layerSubtree.Read();

							// skip to the next layer element
							while (configReader.NodeType != XmlNodeType.Element
							       && configReader.NodeType != XmlNodeType.None)
							{
								configReader.Read();
							}
							if (configReader.NodeType == XmlNodeType.None)
							{
								break;
							}
							layerSubtree = configReader.ReadSubtree();
						}
					} // try
					catch (XmlException)
					{
						throw;
					} // catch
					finally
					{
						if (layerSubtree != null)
							layerSubtree.Close();
					} // finally
						
					Convert(data);
				}//notEOF
				return;
			}
			catch (XmlException e)
			{// XML config file corrupted
				result = ConversionResult.SHPConfigurationMismatch;
				resultInfo = e.ToString();
				return;
			} // catch
			finally
			{
				if (configReader != null)
					configReader.Close();
			} // finally
		} // Convert


		private int GetIntFromConfigFile(XmlReader reader, string attrName)
		{
			reader.ReadToFollowing(attrName);
			return reader.ReadElementContentAsInt();
		}

		private string GetStringFromConfigFile(XmlReader reader, string attrName)
		{
			reader.ReadToFollowing(attrName);
			return reader.ReadString();
		}

		private static void GetLayerShapeStyle(XmlReader reader, LayerInfo layer)
		{
			XmlReader genericInfo = reader.ReadSubtree();
			MapShapeStyle style = new MapShapeStyle();
			style.MapStyleFromXml(genericInfo);
			layer.layerStyle = style;
			genericInfo.Close();
		}

		private static void GetLayerLineStyle(XmlReader reader, LayerInfo layer)
		{
			// reader contains the actual layer specific settings.
			XmlReader genericInfo = reader.ReadSubtree();
			MapLineStyle style = new MapLineStyle();
			style.MapStyleFromXml(genericInfo);
			layer.layerStyle = style;
			genericInfo.Close();
		}

		private static void GetLayerAreaStyle(XmlReader reader, LayerInfo layer)
		{
			XmlReader genericInfo = reader.ReadSubtree();
			MapAreaStyle style = new MapAreaStyle();
			style.MapStyleFromXml(genericInfo);
			layer.layerStyle = style;
			genericInfo.Close();
		}

		private void Convert(ConversionData data)
		{
			// Conversion runs on a new thread. When copyWriter is false the call returns at once,
			// and result and fileName are set later by that thread.
			Thread conversionThread = new Thread(new ParameterizedThreadStart(CreateConvertedMap));
			conversionThread.Start(data);
			if (copyWriter)
			{ // synchronous conversion
				conversionThread.Join();
			}
		}

		/// <summary>
		/// Returns the text encoding matching the encoding name given in the configuration file.
		/// </summary>
		/// <param name="encodingName">Encoding name.</param>
		/// <returns>Text encoding.</returns>
		private Encoding TextEncodingFromConfigFile(string encodingName)
		{
			// Matching is by substring, so the order matters. "BigEndianUnicode" must be tested
			// before "Unicode", and unknown names fall back to Encoding.Default.
			if (encodingName.Contains("ASCII"))
			{
				return Encoding.ASCII;
			}
			if (encodingName.Contains("BigEndianUnicode"))
			{
				return Encoding.BigEndianUnicode;
			}
			if (encodingName.Contains("Default"))
			{
				return Encoding.Default;
			}
			if (encodingName.Contains("Unicode"))
			{
				return Encoding.Unicode;
			}
			if (encodingName.Contains("UTF32"))
			{
				return Encoding.UTF32;
			}
			if (encodingName.Contains("UTF7"))
			{
				return Encoding.UTF7;
			}
			if (encodingName.Contains("UTF8"))
			{
				return Encoding.UTF8;
			}
			return Encoding.Default;
		}

		private ConversionResult Convert( string[] selectedFiles, string[] layerNames, MapLayer.LayerType[] layerType, PointDouble2D[] mapReferencePoints, 
			int layerCount, Stream outputStream, string encoding, XmlWriter configWriter)
		{
			CreateLayers launcher;

			launcher = new CreateLayers();
			launcher.selectedFiles = selectedFiles;
			launcher.layerNames = layerNames;
			launcher.layerType = layerType;
			launcher.layerCount = layerCount;
			launcher.outputStream = outputStream;
			launcher.outputFileName = encoding;
			launcher.configWriter = configWriter;

			// The thread owns outputStream and configWriter and closes both in its finally block.
			// The OK returned here only means the thread started, unless copyWriter makes the call
			// wait.
			Thread t = new Thread(new ParameterizedThreadStart(PrepareConversionFileFromShpfiles));
			t.Start(launcher);
			if (copyWriter)
			{ // synchronous conversion
				t.Join();
			}
			return ConversionResult.OK;
		}

		/// <summary>
		/// Phase 1 of the conversion, converts selected SHP files to list of layers which can be converted to
		/// binary file in phase 2.
		/// </summary>
		/// <param name="args">The CreateLayer structure.</param>
		private void PrepareConversionFileFromShpfiles(object args)
		{
			ShapeReader shapereader = null;
			CreateLayers createLayerInformation = ((CreateLayers) args);
			try
			{
				shapereader = new ShapeReader();

				shapereader.ReadSelectedFilesInList(createLayerInformation.selectedFiles, createLayerInformation.layerNames, createLayerInformation.layerType, 
					null,
					createLayerInformation.layerCount, createLayerInformation.configWriter);
				// Progress events are raised on the worker thread. Handlers that touch UI must
				// marshal back to the UI thread themselves.
				if (ConversionStateChanged != null)
				{
					ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
					eventArgs.ConversionCounter = 0;
					eventArgs.Progress = ConversionProgress.Running;
					ConversionStateChanged(this, eventArgs);
				}

				WriteConvertedMap(shapereader, createLayerInformation.outputStream, createLayerInformation.outputFileName);
				if (createLayerInformation.configWriter != null)
				{
					createLayerInformation.configWriter.Close();
				}

				if (ConversionStateChanged != null)
				{
					ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
					eventArgs.ConversionCounter = 0;
					eventArgs.Progress = ConversionProgress.Done;
					ConversionStateChanged(this, eventArgs);
				}
			} // try
			catch (Exception ex)
			{
				ChartTools.ShowMessageBox("Map conversion failed. Error message: " + ex.Message, "Map conversion failed",
					ChartMessageBoxButtons.OK, ChartMessageBoxIcon.Error);
				// Closes the shape stream so the source file is not left locked after a failure.
				if (shapereader.shapeFileStream != null)
				{
					shapereader.shapeFileStream.Close();
				}
				if (ConversionStateChanged != null)
				{
					ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
					eventArgs.ConversionCounter = 0;
					eventArgs.Progress = ConversionProgress.Done;
					ConversionStateChanged(this, eventArgs);
				}
			} // catch
			finally
			{
				if (createLayerInformation.configWriter != null)
				{
					createLayerInformation.configWriter.Close();
				}
				// Runs on every path, so the output stream handed in by Convert is always
				// released.
				ExtensionsClass.DisposeSafely(createLayerInformation.outputStream);
			} // finally
		} // PrepareConversionFileFromShpfiles


		private void CreateConvertedMap(object args)
		{
			try
			{
				ConversionData data = (ConversionData) args;

				ShapeReader shapereader = new ShapeReader();

				result = ConversionResult.OK;
				resultInfo = "";
				if (!shapereader.ReadFromSourceFile(data))
				{
					result = ConversionResult.SHPFileEmpty;
					resultInfo = "";
					return;
				}
				if (ConversionStateChanged != null)
				{
					ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
					eventArgs.ConversionCounter = 0;
					eventArgs.Progress = ConversionProgress.Running;
					ConversionStateChanged(this, eventArgs);
				}

				//
				// Write plygon shapes to the file.
				//
				// write to tmp file first, this way we dont overwrite current file with bad data!
				fileName = Path.GetTempFileName();
				using (Stream output = File.Create(fileName))
				{
					WriteConvertedMap(shapereader, output, data.outputFileName);
				    
					if (ConversionStateChanged != null)
					{
						ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
						eventArgs.ConversionCounter = 0;
						eventArgs.Progress = ConversionProgress.Done;
						ConversionStateChanged(this, eventArgs);
					}
				} // outputFile
			} // try
			catch (Exception e)
			{
				result = ConversionResult.SHPConfigurationMismatch;
				resultInfo = e.Message;
				try
				{
					File.Delete(fileName);
					fileName = null;
				} // try
				catch
				{
					// temporary file could not be removed
				} // catch
				if (ConversionStateChanged != null)
				{
					ConversionStateChangedEventArgs eventArgs = new ConversionStateChangedEventArgs();
					eventArgs.ConversionCounter = 0;
					eventArgs.Progress = ConversionProgress.Aborted;
					ConversionStateChanged(this, eventArgs);
				}
			} // catch
		} // CreateConvertedMap

		/// <summary>
		/// Writes the shapes read by the shape reader to the output stream as converted map.
		/// </summary>
		/// <param name="shapeReader">Shape reader holding the extracted shapes.</param>
		/// <param name="outputStream">Stream to write file to.</param>
		/// <param name="selectedFileName">Original selected file name.</param>
		private void WriteConvertedMap(ShapeReader shapeReader, Stream outputStream, string selectedFileName)
		{
			Encoding[] fileEncodings = new Encoding[shapeReader.layerNames.Length];
			for (int i = 0; i < fileEncodings.Length; i++)
			{
				fileEncodings[i] = shapeReader.fileEncoding;
			}
			CreateConvertedMap(outputStream,
			                   selectedFileName,
			                   shapeReader.layerPoints,
			                   shapeReader.layerAreas,
			                   shapeReader.layerLines,
			                   shapeReader.layerTypes,
			                   shapeReader.layerNames,
			                   shapeReader.columnOfBorderStyleArray,
			                   shapeReader.columnOfBorderFillArray,
			                   new float[] { shapeReader.minX, shapeReader.maxX, shapeReader.minY, shapeReader.maxY },
			                   fileEncodings);
		}

		/// <summary>
		/// Phase 2 of the conversion, creates one binary file from layer list created in phase 1.
		/// </summary>
		/// <param name="outputStream">Stream to write file to.</param>
		/// <param name="selectedFileName">Original selected file name.</param>
		/// <param name="layerPoints">Point shapes of the created layers.</param>
		/// <param name="layerAreas">Area shapes of the created layers.</param>
		/// <param name="layerLines">Line shapes of the created layers.</param>
		/// <param name="layerType">Layer types.</param>
		/// <param name="layerNames">Layer names.</param>
		/// <param name="columnOfBorderStyleArray">Index of border style column.</param>
		/// <param name="columnOfBorderFillArray">Index of area fill data column.</param>
		/// <param name="colorArray">Header values written to the start of the map data.</param>
		/// <param name="fileEncoding">File text encoding.</param>
		/// <returns></returns>
		internal bool CreateConvertedMap(Stream outputStream,
		                                 string selectedFileName,
		                                 ShapeReader.PointData[][] layerPoints,
		                                 ShapeReader.AreaData[][] layerAreas,
		                                 ShapeReader.LineData[][] layerLines,
		                                 MapLayer.LayerType[] layerType,
		                                 string[] layerNames,
		                                 int[] columnOfBorderStyleArray,
		                                 int[] columnOfBorderFillArray,
		                                 float[] colorArray,
		                                 Encoding[] fileEncoding)
		{
			// Empty when all three layer collections are null. After this check, the indexing of
			// layerPoints, layerLines and layerAreas by i assumes all three are non-null arrays
			// with one slot per layer name.
			if (layerAreas == null && layerPoints == null && layerLines == null)
			{
				result = ConversionResult.SHPFileEmpty;
				resultInfo = "";
				return false;
			}

			int numberOfLayers = layerNames.Length;
			// check which layers are empty
			int numberOfNonEmptyLayers = 0;
			bool[] isEmpty = new bool[numberOfLayers];
			for (int i = 0; i < numberOfLayers; i++)
			{
				isEmpty[i] = false;
				// A layer is classified by the first non-empty collection in the order points,
				// lines, areas. The write loop below uses the same order, so the type written
				// matches the data written.
				if (layerPoints[i] != null && layerPoints[i].Length != 0)
				{
					numberOfNonEmptyLayers++;
				}
				else if (layerLines[i] != null && layerLines[i].Length != 0)
				{
					numberOfNonEmptyLayers++;
				}
				else if (layerAreas[i] != null && layerAreas[i].Length != 0)
				{
					numberOfNonEmptyLayers++;
				}
				else
				{
					isEmpty[i] = true;
				}
			}

			if (numberOfNonEmptyLayers == 0)
			{
				result = ConversionResult.SHPFileEmpty;
				resultInfo = "File does not contain any useful shapes. TODO: info about which layers got removed";
				return false;
			}

			// Write progress event each 5 seconds
			conversionCounter = 0;
			ticks = DateTime.Now.Ticks;

			// uncrompessed data length
			byte[] zipData = null;
			int zipDataLength = 0;

			try
			{
				// write to this memory stream and zip it once all data is written.
				byte[] outputData = null;
				using (MemoryStream tmpOut = new MemoryStream())
				{
					using (BinaryWriter binaryWriter = new BinaryWriter(tmpOut))
					{
						// Header of the uncompressed block: the four bounds floats minX, maxX,
						// minY, maxY, then the count of non-empty layers only. Empty layers are
						// skipped entirely, so layer positions in the file do not match input
						// indices.
						for (int i = 0; i < 4; i++)
						{
							binaryWriter.Write(colorArray[i]);
						}

						binaryWriter.Write(numberOfNonEmptyLayers);
						for (int i = 0; i < numberOfLayers; i++)
						{
							if (!isEmpty[i])
							{
								//
								// Layer Name and type info
								//---------------------------
								//
               					binaryWriter.Write(layerNames[i]);
								binaryWriter.Write((int) layerType[i]);
								if (layerPoints[i] != null && layerPoints[i].Length != 0)
								{ // point layer
									binaryWriter.Write((int) MapFileType.Point);
									int numberOfShapes = layerPoints[i].Length;
									binaryWriter.Write(numberOfShapes);
									int c1 = columnOfBorderStyleArray[i];
									int c2 = columnOfBorderFillArray[i];
									for (int j = 0; j < numberOfShapes; j++)
									{
										ShapeReader.PointData shape = layerPoints[i][j];
										binaryWriter.Write(shape.shapeType);
										string borderStyle = "";
										// c2 indexes the column written as border style, and c1
										// the column parsed as a number for border fill. A
										// negative index means no such column, and an empty string
										// or 0 is written instead.
										if (0 <= c2)
										{
											borderStyle = fileEncoding[i].GetString(shape.columnData[c2]).Trim();
										}
										binaryWriter.Write(borderStyle);
										uint borderFill = 0;
										if (0 <= c1)
										{
											double d2 = 0;
											// A failed parse leaves d2 at 0. The cast to uint
											// truncates the fraction, for example 12.9 becomes 12.
											double.TryParse(fileEncoding[i].GetString(shape.columnData[c1]).Trim(), NumberStyles.AllowDecimalPoint
									| NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d2);
											borderFill = (uint)d2;
										}
										binaryWriter.Write(borderFill);
										binaryWriter.Write((Single)shape.positionPoint.X);
										binaryWriter.Write((Single)shape.positionPoint.Y); 
										binaryWriter.Write(shape.columnDataIndex.Count);
										for (int columnIndex = 0; columnIndex < shape.columnDataIndex.Count; columnIndex++)
										{
											binaryWriter.Write(shape.columnDataIndex[columnIndex]);
											String columnString = fileEncoding[i].GetString(shape.columnData[columnIndex]).Trim();
											binaryWriter.Write(columnString);
										} // for columnIndex
									} // for j
								}
								else if (layerLines[i] != null && layerLines[i].Length != 0)
								{ // line layer
									binaryWriter.Write((int) MapFileType.Line);
									binaryWriter.Write(layerLines[i].Length);
									for (int j = 0; j < layerLines[i].Length; j++)
									{
										ShapeReader.LineData shape = layerLines[i][j];
										binaryWriter.Write(shape.shapeType);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[0]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[1]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[2]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[3]);
										binaryWriter.Write(shape.parts);
										//
										// Each multiPolygonPoint begins with index information about
										// what multiPolygonPoints belongs to which polygons.
										//
										ConversionToBinaryWriter(binaryWriter, fileEncoding[i], shape);
									}
								}
								else if (layerAreas[i] != null && layerAreas[i].Length != 0)
								{ // area layer
									binaryWriter.Write((int) MapFileType.Area);
									binaryWriter.Write(layerAreas[i].Length);
									for (int j = 0; j < layerAreas[i].Length; j++)
									{
										ShapeReader.AreaData shape = layerAreas[i][j];
										binaryWriter.Write(shape.shapeType);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[0]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[1]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[2]);
										binaryWriter.Write((Single)shape.extractPoints.boundingBox[3]);
										//
										// Polygon multipolygon info.
										//
										AreaToBinaryWriter(binaryWriter, fileEncoding[i], shape);
									}
								}
							} // !empty
						}

						// The memory stream is copied out while it is still open. Disposing the
						// BinaryWriter closes tmpOut, so the copy must come first.
						tmpOut.Position = 0;
						outputData = new byte[tmpOut.Length];
						tmpOut.Read(outputData, 0, (int) tmpOut.Length);
						tmpOut.Close();
					} // binary writer to tmpOut
				} // tmpOut
				// zip all the data from the memory stream to the compressed output stream.
				using (MemoryStream tmpCompressOut = new MemoryStream())
				{
					// a. zip data to memory stream
					DeflateStream zipOutput = new DeflateStream(tmpCompressOut, CompressionMode.Compress, true);
					zipOutput.Write(outputData, 0, outputData.Length);
					zipOutput.Close();
					zipData = new byte[tmpCompressOut.Length];
					tmpCompressOut.Position = 0;
					tmpCompressOut.Read(zipData, 0, (int) tmpCompressOut.Length);
					// The length stored is the uncompressed size, which the reader needs to
					// allocate before inflating.
					zipDataLength = outputData.Length;
					WriteToOutput(outputStream, zipData, selectedFileName, zipDataLength);
					result = ConversionResult.OK;
					resultInfo = "";
				} // tmpCompressOut
			} // try
			catch (Exception e)
			{
				string message;
				string caption;
				if (e is DirectoryNotFoundException)
				{
					message = "Cannot open result file, invalid path.";
					caption = "Failed to create result file";
					result = ConversionResult.SHPFileNotFound;
				}
				else if (e is PathTooLongException)
				{
					message = "Result file path is too long.";
					caption = "Failed to save result file";
					result = ConversionResult.SHPFileNotFound;
				}
				else if (e is UnauthorizedAccessException)
				{
					message = "Cannot open result file.";
					caption = "Failed to save result file";
					result = ConversionResult.SHPUnauthorizedAccess;
				}
				else
				{
					message = "Cannot open result file: " + e.Message + "<P>Please select different file to save in.</P>";
					caption = "Failed to save result file";
					result = ConversionResult.SHPAccessLimited;
				}
				resultInfo = e.Message;
				// A retry to another file is offered only when compressed data already exists,
				// meaning the failure happened while writing the output. Failures during encoding
				// fall to the else branch.
				if (zipData != null && zipData.Length != 0 && 0 < zipDataLength)
				{
					bool writeAgain = ChartTools.ShowMessageBox("<P>" + message, caption,
					                          ChartMessageBoxButtons.OKCancel,
					                          ChartMessageBoxIcon.Question) == ChartMessageBoxResult.OK;
					// The loop ends when a write succeeds, the user declines a retry after an
					// error, or the file dialog is cancelled. A cancelled dialog sets the result
					// to Canceled.
					while (writeAgain)
					{
						OpenFileDialog saveFileDialog = new OpenFileDialog();
						if (saveFileDialog.ShowDialog() == DialogResult.OK)
						{
							try
							{
								Stream output = File.Create(saveFileDialog.FileName);
								WriteToOutput(output, zipData, selectedFileName, zipDataLength);
								result = ConversionResult.OK;
								resultInfo = "";
								writeAgain = false;
								continue;
							} 
							catch (Exception e2)
							{ // see if we can write to another file...
								writeAgain = ChartTools.ShowMessageBox("<P>" + "Failed writing to file, error message: "
								                               + e2.Message + "</P>"+"<P>Write to another file?</P>",
								                    "Failed to save result file",
								                    ChartMessageBoxButtons.OKCancel,
													ChartMessageBoxIcon.Question) == ChartMessageBoxResult.OK;
								result = ConversionResult.SHPAccessLimited;
								resultInfo = e2.Message;
								continue;
							}
						} // if
						result = ConversionResult.Canceled;
						resultInfo = "";
						writeAgain = false;
					}//while
				}
				else
				{
					ChartTools.ShowMessageBox("<P>" + "Failed writing to file, error message: " + e.Message, "SHP file could not be saved!",
						ChartMessageBoxButtons.OK, ChartMessageBoxIcon.Error);
					result = ConversionResult.SHPFileEmpty;
				}
			} // Exception

			// Returns true even when the catch block has set a failure result. Callers must
			// inspect result to know the outcome.
			return true;
		}

		/// <summary>
		/// Writes the file header followed by the compressed map data into the output stream.
		/// </summary>
		/// <param name="outputStream">The output stream to write to.</param>
		/// <param name="zipData">bytes to write to the stream.</param>
		/// <param name="selectedFileName">The original selected filename.</param>
		/// <param name="zipDataLength">The uncompressed length of the data.</param>
		private void WriteToOutput(Stream outputStream, byte[] zipData, string selectedFileName, int zipDataLength)
		{
			// Output header: version int, product string, source name, uncompressed length, then
			// the raw deflate bytes. The BinaryWriter is not disposed, so the caller still owns
			// outputStream.
			BinaryWriter binaryWriter = new BinaryWriter(outputStream);
			// write file version
			int XMLVersion = 1;
			binaryWriter.Write(XMLVersion);
			// BinaryWriter writes strings with a length prefix, so a reader must use the matching
			// ReadString.
			binaryWriter.Write("LightningChart Ultimate");
			binaryWriter.Write(selectedFileName);
			binaryWriter.Write(zipDataLength);
			outputStream.Write(zipData, 0, zipData.Length);
		}

		/// <summary>
		/// Writes line shape to the file.
		/// </summary>
		/// <param name="binaryWriter">Writer to write the shape to.</param>
		/// <param name="fileEncoding">File text encoding.</param>
		/// <param name="dataIn">Line shape data to write.</param>
		private void ConversionToBinaryWriter(BinaryWriter binaryWriter, Encoding fileEncoding, ShapeReader.LineData dataIn)
		{
			ShapeReader.LinePolygons dataToWrite = dataIn.extractPoints;
			int numberOfPolygons =dataToWrite.numberOfShapes;
			PointDouble2D[][] multiPolygonPointsOut = new PointDouble2D[numberOfPolygons][];
			// Record order for a line shape: ring count, metadata column count, then per ring a
			// point count followed by X/Y singles, then the metadata pairs.
			binaryWriter.Write(numberOfPolygons); // shape count
			binaryWriter.Write(dataIn.columnDataIndex.Count); 

			for (int i = 0; i < numberOfPolygons; i++)
			{
				PointDouble2D[] shape = dataToWrite.multiPolygonPoints[i];
				multiPolygonPointsOut[i] = RemoveDuplicates(shape);
			}
			for (int polyID = 0; polyID < numberOfPolygons; polyID++)
			{
				int numberOfPoints = 0;
				// A null ring is written as zero points, so the record stays readable.
				if (multiPolygonPointsOut[polyID] != null)
				{
					numberOfPoints = multiPolygonPointsOut[polyID].Length;
				}
				binaryWriter.Write(numberOfPoints);
				for (int pointID = 0; pointID < numberOfPoints; pointID++)
				{
					binaryWriter.Write((Single)multiPolygonPointsOut[polyID][pointID].X);
					binaryWriter.Write((Single)multiPolygonPointsOut[polyID][pointID].Y);
				}
			}
			// write metadata 
			for (int columnIndex = 0; columnIndex < dataIn.columnDataIndex.Count; columnIndex++)
			{
				binaryWriter.Write(dataIn.columnDataIndex[columnIndex]);
				String columnString = fileEncoding.GetString(dataIn.columnData[columnIndex]).Trim();
				binaryWriter.Write(columnString);
			} // for columnIndex
		} // ConversionToBinaryWriter

		/// <summary>
		/// Writes area shape to the file, including its triangulation and label position.
		/// </summary>
		/// <param name="binaryWriter">Writer to write the shape to.</param>
		/// <param name="fileEncoding">File text encoding.</param>
		/// <param name="dataIn">Area shape data to write.</param>
		private void AreaToBinaryWriter(BinaryWriter binaryWriter, Encoding fileEncoding, ShapeReader.AreaData dataIn)
		{
			ShapeReader.AreaPolygons dataToWrite = dataIn.extractPoints;
			int numberOfPolygons = dataToWrite.numberOfShapes;
			PointDouble2D[][] multiPolygonPointsOut = new PointDouble2D[numberOfPolygons][];
			PointDouble2D[][] trianglesOut = new PointDouble2D[numberOfPolygons][];
			binaryWriter.Write(numberOfPolygons); // shape count

			PointDouble2D labelPosition = new PointDouble2D(0, 0);
			double x = 0;
			double y = 0;
			double largestArea = double.MinValue;
			List<int> clockwisePolygons = new List<int>();
			// The points are scanned once per ring, both for the bounding box that picks the label
			// ring and for triangulation input.
			for (int i = 0; i < numberOfPolygons; i++)
			{
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				PointDouble2D[] shape = dataToWrite.multiPolygonPoints[i];
				int pointCount = shape.Length;
				for (int j = pointCount - 1; 0 <= j; j--)
				{
					x = shape[j].X;
					y = shape[j].Y;
					if (x < minX)
					{
						minX = x;
					}
					if (y < minY)
					{
						minY = y;
					}
					if (maxX < x)
					{
						maxX = x;
					}
					if (maxY < y)
					{
						maxY = y;
					}
				}
				// label is placed on the polygon with largest bounding area
				double boundingArea = Math.Abs((maxX - minX) * (maxY - minY));
				// The label goes on the ring with the largest bounding box, not the largest true
				// area. Because largestArea starts at double.MinValue, the first ring always sets
				// a label, even one of zero size.
				if (largestArea < boundingArea)
				{
					labelPosition = ChartTools.CalcPolygonCenterOfGravity(shape);
					// A centre of gravity of exactly (0,0) is taken as a failed calculation, and
					// the bounding-box centre is used instead. A ring whose real centroid is the
					// origin gets the box centre as well.
					if (labelPosition.X == 0 && labelPosition.Y == 0)
					{
						labelPosition = new PointDouble2D((maxX + minX) / 2, (maxY + minY) / 2);
					}
					largestArea = boundingArea;
				}
				// The label is computed from the raw points, while the outline and triangles use
				// the deduplicated points.
				shape = RemoveDuplicates(shape);
				multiPolygonPointsOut[i] = shape;
				// The capacity is only a hint. A ring with n vertices yields n-2 triangles, so
				// 3*(n-2) points, and the list grows past this as needed.
				List<PointDouble2D> triangles = new List<PointDouble2D>(pointCount - 2 < 3 ? 3 : pointCount - 2);
				bool isClockwise = false;
				getTriangleEarCuttingHelper(shape, triangles, out isClockwise);
				if (isClockwise)
				{
					clockwisePolygons.Add(i);
				}
				trianglesOut[i] = triangles.ToArray();
			}
			// Record order for an area shape: ring count, then clockwise ring count, metadata
			// column count, label X/Y, outlines, triangles, clockwise ring indices, then metadata.
			// A reader must consume the fields in exactly this order.
			binaryWriter.Write(clockwisePolygons.Count);
			binaryWriter.Write(dataIn.columnDataIndex.Count);

			// fixed label positions for some shapes
			if (dataIn.shapeType == "AREA_NAME_1")
			{
				binaryWriter.Write(8.5f);
				binaryWriter.Write(61.5f);
			}
			else if (dataIn.shapeType == "AREA_NAME_2")
			{
				binaryWriter.Write(102.5f);
				binaryWriter.Write(20f);
			}
			else if (dataIn.shapeType == "AREA_NAME_3")
			{
				binaryWriter.Write(105f);
				binaryWriter.Write(21.8f);
			}
			else if (dataIn.shapeType == "AREA_NAME_4")
			{
				binaryWriter.Write(17f);
				binaryWriter.Write(45.6f);
			}
			else if (dataIn.shapeType == "AREA_NAME_5")
			{
				binaryWriter.Write(34.8f);
				binaryWriter.Write(31.1f);
			}
			else
			{
				binaryWriter.Write((Single)labelPosition.X);
				binaryWriter.Write((Single)labelPosition.Y);
			}

			// polygon outlines
			for (int polyID = 0; polyID < numberOfPolygons; polyID++)
			{
				int numberOfPoints = 0;
				if (multiPolygonPointsOut[polyID] != null)
				{
					numberOfPoints = multiPolygonPointsOut[polyID].Length;
				}
				binaryWriter.Write(numberOfPoints);
				for (int pointID = 0; pointID < numberOfPoints; pointID++)
				{
					binaryWriter.Write((Single)multiPolygonPointsOut[polyID][pointID].X);
					binaryWriter.Write((Single)multiPolygonPointsOut[polyID][pointID].Y);
				}
			}
			// polygon triangles
			for (int polyID = 0; polyID < numberOfPolygons; polyID++)
			{
				int numberOfPoints = 0;
				if (trianglesOut[polyID] != null)
				{
					numberOfPoints = trianglesOut[polyID].Length;
				}
				// Triangle count, written as the number of points divided by 3. Points are written
				// only when at least one triangle exists.
				binaryWriter.Write(numberOfPoints / 3);
				if (numberOfPoints / 3 != 0)
				{
					for (int pointID = 0; pointID < numberOfPoints; pointID++)
					{
						binaryWriter.Write((Single)trianglesOut[polyID][pointID].X);
						binaryWriter.Write((Single)trianglesOut[polyID][pointID].Y);
					}
				}
			}
			for (int i = 0; i < clockwisePolygons.Count; i++)
			{
				binaryWriter.Write(clockwisePolygons[i]);
			}
			// write metadata 
			for (int columnIndex = 0; columnIndex < dataIn.columnDataIndex.Count; columnIndex++)
			{
				binaryWriter.Write(dataIn.columnDataIndex[columnIndex]);
				String columnString = fileEncoding.GetString(dataIn.columnData[columnIndex]).Trim();
				binaryWriter.Write(columnString);
			} // for columnIndex
		} // AreaToBinaryWriter


		/// <summary>
		/// Remove duplicate coordinate points from the shape data.
		/// </summary>
		/// <param name="multiPolygonPoints">Shape data to check from</param>
		/// <returns>Shape data containing only unique coordinate points</returns>
		private PointDouble2D[] RemoveDuplicates(PointDouble2D[] multiPolygonPoints)
		{
			// Null and rings of fewer than three points are returned as they are. Lines and single
			// points have no duplicate run worth collapsing here.
			if (multiPolygonPoints == null)
			{
				return null;
			}
			int pointCount = multiPolygonPoints.Length;
			if (pointCount < 3)
			{// point or line already
				return multiPolygonPoints; 
			}
			PointDouble2D[] outputMultiPolygonPoints = new PointDouble2D[pointCount];
			// add first element in data, used as a base
			outputMultiPolygonPoints[0] = multiPolygonPoints[0];
			// check each item against the previous unique point, this holds all
			// unique coordinate points.
			int index = 0;
			// Only consecutive equal points are merged. For (0,0),(0,0),(1,0),(0,0) the result is
			// (0,0),(1,0),(0,0), so non-adjacent repeats, including the closing point, are kept.
			for (int i = 1; i < pointCount; i++) 
			{
				if (outputMultiPolygonPoints[index].X != multiPolygonPoints[i].X 
					|| outputMultiPolygonPoints[index].Y != multiPolygonPoints[i].Y)
				{
					index++;
					outputMultiPolygonPoints[index] = multiPolygonPoints[i];
				}
			}
			Array.Resize<PointDouble2D>(ref outputMultiPolygonPoints, index + 1);
			return outputMultiPolygonPoints;
		}


		/// <summary>
		/// Shoelace sum halved, giving the signed area of the ring. For (0,0),(1,0),(0,1) it is
		/// +0.5. The getTriangleEarCuttingHelper method only uses the sign to choose the vertex
		/// order.
		/// </summary>
		private double cross(PointDouble2D[] polygon)
		{
			int num   = polygon.Length;
			double A = 0;
			int p = num - 1;
			for (int q=0; q < num; ) 
			{
				A += polygon[p].X * polygon[q].Y - polygon[q].X * polygon[p].Y;
				p = q++;
			}
			return A * .5;
		}

		/// <summary>
		/// Returns true if point px, py is inside triangle ax, ay, bx, by, cx, cy
		/// </summary>
		/// <param name="ax">X coordinate of one vertex of the triangle </param>
		/// <param name="ay">Y coordinate of one vertex of the triangle </param>
		/// <param name="bx">X coordinate of one vertex of the triangle </param>
		/// <param name="by">Y coordinate of one vertex of the triangle </param>
		/// <param name="cx">X coordinate of one vertex of the triangle </param>
		/// <param name="cy">Y coordinate of one vertex of the triangle </param>
		/// <param name="px">Check if this point is inside triangle</param>
		/// <param name="py">Check if this point is inside triangle</param>
		/// <returns></returns>
		private bool inTriangle( double ax, double ay, double bx, double by, double cx, double cy, double px, double py ) 
		{
			double avx = cx - bx;
			double avy = cy - by;
			double bvx = ax - cx;
			double bvy = ay - cy;
			double cvx = bx - ax;
			double cvy = by - ay;
			double apx = px - ax;
			double apy = py - ay;
			double bpx = px - bx;
			double bpy = py - by;
			double cpx = px - cx;
			double cpy = py - cy;

			double aCROSSbp = avx*bpy - avy*bpx;
			double cCROSSap = cvx*apy - cvy*apx;
			double bCROSScp = bvx*cpy - bvy*cpx;

			// Inclusive test. A point on an edge counts as inside, because all three cross
			// products must be greater than or equal to zero. This assumes counter-clockwise
			// corners a, b, c in the usual y-up axes.
			return ((aCROSSbp >= 0.0) && (bCROSScp >= 0.0) && (cCROSSap >= 0.0));
		}


		/// <summary>
		/// Array-indexed variant of snip. It tests the first n entries of indices instead of
		/// walking a linked list.
		/// </summary>
		private bool snip1(PointDouble2D[] shape, int u, int v, int w, int n,  int[] indices ) 
		{
			double ax    = shape[indices[u]].X;
			double ay    = shape[indices[u]].Y;

			double bx    = (shape[indices[v]]).X;
			double by    = (shape[indices[v]]).Y;

			double cx     = (shape[indices[w]]).X;
			double cy     = (shape[indices[w]]).Y;

			// Twice the signed area of triangle u-v-w. Values below double.Epsilon reject both
			// reflex corners and collinear or zero-area corners, since an exact 0 is also refused.
			double tolerance   = (bx - ax)*(cy - ay) - (by - ay) * (cx - ax);
			if(double.Epsilon > tolerance)
				return false;

			for (int p=0; p < n; p++) 
			{
				double px = shape[indices[p]].X;
				double py = shape[indices[p]].Y;

				if(((px == ax) && (py == ay)) || ((px == bx) && (py == by)) || ((px == cx) && (py == cy)))
				{
					continue;
				}
				if(inTriangle(ax,ay,bx,by,cx,cy,px,py))
				{
					return false;
				}
			}
			return true;
		}

		private bool snip(PointDouble2D[] shape, LinkedListNode<int> u, LinkedListNode<int> v, LinkedListNode<int> w, LinkedList<int> indeces )
		{
			double ax    = shape[u.Value].X;
			double ay    = shape[u.Value].Y;

			double bx    = (shape[v.Value]).X;
			double by    = (shape[v.Value]).Y;

			double cx     = (shape[w.Value]).X;
			double cy     = (shape[w.Value]).Y;

			double tolerance   = (bx - ax)*(cy - ay) - (by - ay) * (cx - ax);
			if(double.Epsilon > tolerance)
				return false;

			LinkedListNode<int> node = indeces.First;
			while( null != node ) 
			{
				double px = shape[node.Value].X;
				double py = shape[node.Value].Y;
				// The next node is taken before the vertex test, so the continue on the following
				// line does not skip advancing the loop.
				node = node.Next;		
				// Vertices equal in value to a corner of the candidate ear are skipped. This lets
				// duplicate or touching points that share a corner not block the ear.
				if(((px == ax) && (py == ay)) || ((px == bx) && (py == by)) || ((px == cx) && (py == cy)))
				{
					continue;
				}
				if(inTriangle(ax,ay,bx,by,cx,cy,px,py))
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Ear-cutting triangulation of one ring. Appends three points per triangle to
		/// out_triangles and reports orientation through outputIsClockwise. Returns false for fewer
		/// than three vertices or when no ear can be cut after a full pass, but triangles already
		/// added stay in the list.
		/// </summary>
		internal bool getTriangleEarCuttingHelper(PointDouble2D[] shape, List<PointDouble2D> out_triangles, out bool outputIsClockwise)
		{
			int numberOfVertices = shape.Length;
			outputIsClockwise = false;
			if(numberOfVertices < 3)
			{
				return false;
			}
			int[] indexArray = new int[numberOfVertices];

			// calc orientation of the poly and decide the order of polydrawing 
			double shapeOrientation = cross(shape); 

			// A positive signed area from cross keeps the vertex order and marks the ring
			// clockwise. Otherwise the order is reversed, so snip always sees the same winding and
			// can reject ears by the sign of one cross product.
			if(shapeOrientation > 0)
			{
				outputIsClockwise = true;
				for (int i =0; i < numberOfVertices; i++)
				{
					indexArray[i] = i;
				}
			}
			else
			{
				for (int i =0; i < numberOfVertices; i++)
				{
					indexArray[i] = (numberOfVertices - 1) - i;
				}
			}
			int elementsCount = numberOfVertices;
			// Budget of two passes over the remaining vertices without cutting an ear. It is reset
			// after every cut, so it only runs out when the ring has stalled, for example on a
			// self-intersecting or degenerate outline.
			int length = 2 * elementsCount;   
			LinkedList<int> indeces = new LinkedList<int>(indexArray);
			LinkedListNode<int> u = null;
			LinkedListNode<int> v = indeces.Last;
			LinkedListNode<int> w = null;

			while( elementsCount > 2 ) 
			{
				if( 0 >= (length--) )
				{	// should never happen, but does sometimes after patching some bugs.
					u = indeces.First;
					v = u.Next;
					w = v.Next;
					// When the budget runs out with three nodes left and the first and last
					// coincide, the ring has collapsed to a line and nothing remains to emit. With
					// four nodes where the first equals the fourth, the single triangle left is
					// emitted.
					if( indeces.Count == 3 && shape[u.Value].X == shape[w.Value].X && shape[u.Value].Y == shape[w.Value].Y)
					{	// a triangle w/ 2 vertices united in the end, we have already gotten one triangle out of this poly
						return true; //error=0
					}
					else if( indeces.Count == 4 && shape[u.Value].X == shape[w.Next.Value].X && shape[u.Value].Y == shape[w.Next.Value].Y )
					{	// a rect w/ 2 vertices united in the end, add the remaining triangle
						out_triangles.Add( shape[u.Value] );
						out_triangles.Add( shape[v.Value] );
						out_triangles.Add( shape[w.Value] );
						return true; //error=0
					}
					return false;//error=-1;
				}
				// Advance the three-node window one step, wrapping from the end of the linked list
				// back to the first node so the ring is treated as closed.
				u = v;
				if(u == null)
				{
					u = indeces.First;
				}
				v = u.Next;
				if(v == null)
				{
					v = indeces.First;
				}
				w = v.Next; 
				if(w == null)
				{
					w = indeces.First;
				}
				if( snip(shape,u,v,w,indeces) ) 
				{
					out_triangles.Add(  shape[u.Value] );
					out_triangles.Add(  shape[v.Value] );
					out_triangles.Add(  shape[w.Value] );
					// Removing the middle node cuts off the ear. Setting v back to u on the next
					// line makes the following window start at the same corner, so a newly convex
					// neighbour is tested next.
					indeces.Remove(v);
					elementsCount--;  
					length = 2 * elementsCount;   
					conversionCounter++;
					// after certain amount of triangles since last spin,  signal that conversion is going...
					if((ticks + (long)(5000000)) <= DateTime.Now.Ticks)
					{
						if(ConversionStateChanged != null)
						{
							ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
							args.ConversionCounter = conversionCounter;
							args.Progress = ConversionProgress.Running;
							ConversionStateChanged(this, args);
							ticks = DateTime.Now.Ticks;
						}
					}
					v = u;
				}
			}
			return true;
		}


		/// <summary>
		/// With multipolygon_union set, the ring is split at its self-intersections into simple
		/// loops, and each loop is triangulated separately. outputIsClockwise is true only if every
		/// loop is clockwise, and the return value is the AND of all loop results.
		/// </summary>
		internal bool getTriangleEarCutting(PointDouble2D[] shape, List<PointDouble2D> out_triangles, out bool outputIsClockwise, bool multipolygon_union)
		{
			if(multipolygon_union)
			{
				LinkedList<LinkedList<PointDouble2D>> AllSegments = new LinkedList<LinkedList<PointDouble2D>>();
				LinkedList<PointDouble2D> segment = new LinkedList<PointDouble2D>(shape);
				
				AllSegments.AddLast(segment);

				// close the polygon
				segment.AddLast(segment.First.Value);

				LinkedListNode<PointDouble2D> first = segment.First;
				LinkedListNode<PointDouble2D> second = first.Next;

				while ( null != second )
				{	
					LinkedListNode<PointDouble2D> third = second.Next;
					LinkedListNode<PointDouble2D> fourth = third != null ? third.Next : null;

					while ( null != fourth )
					{	
						PointDouble2D interSect;
						if(MathRoutines.CalcTwoLinesIntersection(first.Value, second.Value, third.Value, fourth.Value, out interSect))
						{
							PointDouble2D point1 = first.Value;
							PointDouble2D point2 = second.Value;
							
							// An intersection is inserted into each edge only when it is not
							// already an endpoint of that edge. Otherwise the same vertex would be
							// added again on every pass.
							if(!ExtensionsClass.IsSamePoint(point1, interSect) && !ExtensionsClass.IsSamePoint(point2, interSect))
							{
								segment.AddAfter(first, interSect);
								// After an insertion the current edge ends at the new point, so
								// the scan continues against the shortened edge.
								second = first.Next;
							}
							point1 = third.Value;
							point2 = fourth.Value;
							if(!ExtensionsClass.IsSamePoint(point1, interSect) && !ExtensionsClass.IsSamePoint(point2, interSect))
							{
								segment.AddAfter(third, interSect);
							}
						}
						third = fourth;
						fourth = third.Next;
					}
					first = second;
					second = first.Next;
				}

				LinkedList<LinkedList<PointDouble2D>> CreateSegments = new LinkedList<LinkedList<PointDouble2D>>();
				do
				{
					LinkedList<PointDouble2D> newSegment = new LinkedList<PointDouble2D>();
					CreateSegments.AddLast(newSegment);
					LinkedListNode<PointDouble2D> current = AllSegments.First.Value.First;
					AllSegments.RemoveFirst();

					while ( null != current )
					{
						for ( LinkedListNode<PointDouble2D> next = current.Next; null != next; next = next.Next )
						{	
							// A value that appears again later marks a closed sub-loop. Its points
							// are moved into a new list that is queued in AllSegments for its own
							// pass, and the outer walk resumes at the repeated point.
							if ( current.Value.Equals((object)next.Value) )
							{
								LinkedList<PointDouble2D> newList = new LinkedList<PointDouble2D>();
								AllSegments.AddLast(newList);
								do
								{
									newList.AddLast(current.Value);
									current = current.Next;
								} while ( !current.Value.Equals((object)next.Value) );
							}
						}
						newSegment.AddLast(current.Value);
						current = current.Next;
					} 
				}
				while ( AllSegments.Count > 0 );
				
				bool returni = true;
				
				outputIsClockwise = true;
				
				foreach (LinkedList<PointDouble2D> polyList in CreateSegments)
				{
					PointDouble2D[] polyToCalc = new PointDouble2D[polyList.Count];
					polyList.CopyTo(polyToCalc, 0);
					List<PointDouble2D> placeHolder = new List<PointDouble2D>();
					bool clockwiseornot = false;
					returni &= getTriangleEarCuttingHelper(polyToCalc, placeHolder, out clockwiseornot);
					outputIsClockwise = outputIsClockwise & clockwiseornot;
					out_triangles.AddRange(placeHolder);
				}
				return returni;
			}
			else
			{   
				return getTriangleEarCuttingHelper(shape, out_triangles, out outputIsClockwise);
			}
		}
	#endregion
	} // class MapConverter
} //ns
