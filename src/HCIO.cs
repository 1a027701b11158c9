/*
 * Static file helpers: whole-file byte and UTF-8 text load and save, stream and embedded-resource
 * copies, and the two open modes the other helpers use.
 */
using System;
using System.Reflection; using System.IO; using System.Text;
namespace PeldeLia {
	public class HCIO {
		public static void SaveResourceContent(string ResFilename, string ToFilename) {
			// Reads the named resource from the entry assembly and copies it in 1024-byte chunks;
			// the output file is created or truncated first.
			var r=new BinaryReader(Assembly.GetEntryAssembly().GetManifestResourceStream(ResFilename));
			var Buffer=new byte[1024];
			var f=FileOpenWrite(ToFilename);
			int BytesRead=r.Read(Buffer,0,1024);
			while(BytesRead>0) {
				f.Write(Buffer,0,BytesRead);
				BytesRead=r.Read(Buffer,0,1024);
			}
			f.Close();
			r.Close();
		}
		public static byte[] LoadBytes(string Filename) => File.ReadAllBytes(Filename);
		public static void SaveBytes(string FileName, byte[] Source) { if(Source!=null) File.WriteAllBytes(FileName, Source); }
		public static void SaveStream(string FileName, Stream Source) {
			using(var f=FileOpenWrite(FileName)) {
				int BytesRead=0;
				var Buffer=new byte[1024];
				// Rewinds so the whole stream is written whatever its position, which requires a
				// seekable Source; the final zero-byte read writes nothing and ends the loop.
				Source.Seek(0, SeekOrigin.Begin);
				do {
					BytesRead=Source.Read(Buffer, 0, 1024);
					f.Write(Buffer, 0, BytesRead);
				} while(BytesRead>0);
			}
		}
		public static void Save(string FileName, string Source) {
			using(var f=FileOpenWrite(FileName)) {
				using(var wr=new BinaryWriter(f)) {
					// Encoding.UTF8.GetBytes adds no byte-order mark, so the file holds only the
					// text's bytes.
					wr.Write(Encoding.UTF8.GetBytes(Source));
				}
			}
		}
		public static string Load(string FileName) {
			string Result=null;
			using(var f=FileOpenRead(FileName)) {
				using(var r=new BinaryReader(f)) {
					// Reads the whole file at once, so its length must fit in an int.
					byte[] MDate=r.ReadBytes((int)f.Length);
					Result=Encoding.UTF8.GetString(MDate);
				}
			}
			return Result;
		}
		public static FileStream FileOpenWrite(string Filename) => File.Open(Filename, FileMode.Create, FileAccess.Write);
		/// <summary>
		/// FileShare.ReadWrite allows opening a file that another process still has open for
		/// writing.
		/// </summary>
		public static FileStream FileOpenRead(string Filename) => File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
	}
}
