/*
 * Reads and writes project files as zip archives. An "xml.xml" entry holds the document's XML.
 * Entries prefixed "vector_" hold material images for vector layers. Every other entry is a raster
 * layer bitmap. OpenPDO gathers these into two hashtables and passes them, with the file name, to
 * the ProjectDocument constructor. SavePDO writes the XML first, then the raster layers as
 * img0.png, img1.png and so on, then the vector materials, all uncompressed. Open failures are
 * rethrown, while save failures return -1 and leave their text in the static LastError.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Utilities {
	public class OpenSaveUtility {
		//Error Logs
		public static string LastError = "";


		//Construct a Utility We Can Never Use
		private OpenSaveUtility() {

		}

		/// <summary>
		/// Opens a PDO (Project Document Object)
		/// </summary>
		/// <param name="filename"></param>
		public static ProjectDocument OpenPDO(string filename) {
			//setup place to store string and images
			string xml = "";
			// Keyed by the full entry name, such as "img0.png"; a duplicate name makes Add throw,
			// which ends the whole open.
			Hashtable htImages = new Hashtable();
			// Keyed by the name after the prefix, so "vector_abc.png" becomes "abc.png"; for a
			// repeated key only the first image is kept.
			Hashtable htVectorImages = new Hashtable();

			//get all the data from the file
			ZipInputStream s = null;
			try {
				s = new ZipInputStream(File.OpenRead(filename));
				ZipEntry entry;
				int size = 2048;
				byte[] data = new byte[2048];
				// Each entry is read in 2048-byte chunks until Read returns 0, which marks the end
				// of the current entry.
				while((entry = s.GetNextEntry()) != null)
				{
					if(entry.Name == "xml.xml")
					{
						MemoryStream m = new MemoryStream();
						while(true)
						{
							data = new byte[2048];
							size = s.Read(data, 0, data.Length);
							if (size > 0)
							{
								m.Write(data, 0, size);
							}
							else
							{
								break;
							}
						}
						// Rewind so the reader starts at the first byte written.
						m.Position = 0;
						StreamReader sr = new StreamReader(m);
						xml = sr.ReadToEnd();
						m.Close();
					}
					//read a vector
					else if(entry.Name.IndexOf("vector_") == 0) {
							MemoryStream m = new MemoryStream();
							while(true)
							{
								data = new byte[2048];
								size = s.Read(data, 0, data.Length);
								if (size > 0)
								{
									m.Write(data, 0, size);
								}
								else
								{
									break;
								}
							}
							m.Position = 0;
							string chopped = entry.Name.Remove(0, "vector_".Length);
							if(!htVectorImages.ContainsKey(chopped))
								htVectorImages.Add(chopped, (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(m,true,true));
							m.Close();
					}//read something else
					else
					{
						MemoryStream m = new MemoryStream();
						while(true)
						{
							data = new byte[2048];
							size = s.Read(data, 0, data.Length);
							if (size > 0)
							{
								m.Write(data, 0, size);
							}
							else
							{
								break;
							}
						}
						m.Position = 0;
						htImages.Add(entry.Name, (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(m,true,true));
						m.Close();
					}
				}
				s.Close();
			}
			catch(Exception e) {
				// Callers receive a plain Exception whose message is the original exception's full
				// text.
				throw new Exception(e.ToString());
			}
			finally {
				if(s != null) s.Close();
			}


			//pass on all the stuff
			return new ProjectDocument(xml, htImages, htVectorImages, filename);
		}

		/// <summary>
		/// Returns 0 on success and -1 on failure, with the error text in LastError.
		/// </summary>
		public static int SavePDO(ProjectDocument doc) {
			//get the xml string to write
			string xml = doc.ToXmlString();

			ZipOutputStream s = null;
			try {
				// An existing file is removed so the archive is written fresh.
				if(File.Exists(doc.SaveFileName))
					File.Delete(doc.SaveFileName);

				s = new ZipOutputStream(File.Create(doc.SaveFileName));
				// Level 0 stores entries without compression.
				s.SetLevel(0);

				//write the xml object first
				ZipEntry entry = new ZipEntry("xml.xml");
				s.PutNextEntry(entry);
				MemoryStream m = new MemoryStream();
				StreamWriter sw = new StreamWriter(m);
				sw.Write(xml);
				sw.Flush();
				byte[] writeData;
				// GetBuffer can be longer than the data, so only m.Length bytes are written.
				writeData = m.GetBuffer();
				s.Write(writeData, 0, (int)m.Length);
				m.Close();
				writeData = null;


				// Counts raster layers only, so their names stay consecutive even when vector
				// layers lie between them.
				int j = 0;

				//write all the images out
				for(int i = 0; i < doc.Layers.Count; i++)
				{
					//raster layer
					if(doc.Layers[i] is RasterLayer) {
						entry = new ZipEntry("img" + j.ToString()+ ".png");
						s.PutNextEntry(entry);
						m = new MemoryStream();
						doc.Layers[i].Canvas.Save(m, System.Drawing.Imaging.ImageFormat.Png);
						writeData = m.GetBuffer();
						s.Write(writeData, 0, (int)m.Length);
						m.Close();
						writeData = null;
						j++;
					}// end if rasterLayer


					//check for brush modifier
					else if((((VectorLayer)doc.Layers[i])).Brush.IsMaterial) {
						// Any layer that is not a RasterLayer is cast to VectorLayer, and only
						// material brushes write an entry; layers sharing a material Id write
						// same-named entries, which OpenPDO loads once.
						entry = new ZipEntry("vector_" + ((VectorLayer)doc.Layers[i]).Brush.Material.Id + ".png");
						s.PutNextEntry(entry);
						m = new MemoryStream();
						((VectorLayer)doc.Layers[i]).Brush.Material.Img.Save(m, System.Drawing.Imaging.ImageFormat.Png);
						writeData = m.GetBuffer();
						s.Write(writeData, 0, (int)m.Length);
						m.Close();
						writeData = null;
					}
				}

				//close shit up
				s.Finish();
				s.Close();
				// Cleared only after every entry is written and the archive is closed; the failure
				// path leaves it unchanged.
				doc.Dirty = false;
			}
			catch(Exception e) {
				LastError = e.ToString();
				return -1;
			}
			finally {
				if(s != null) s.Close();
			}
			return 0;
		}
	} // end class
}
