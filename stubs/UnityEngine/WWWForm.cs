// Stand-in for the Unity engine: WWWForm, form fields sent url-encoded, or as multipart once binary data is added.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public partial class WWWForm
	{
		private readonly List<string> names = new List<string>();
		private readonly List<byte[]> values = new List<byte[]>();
		private readonly List<string> fileNames = new List<string>();
		private readonly List<string> types = new List<string>();
		private readonly string boundary = System.Guid.NewGuid().ToString("N");
		private bool containsFiles;

		public void AddField(string fieldName, string value)
		{
			AddPart(fieldName, Encoding.UTF8.GetBytes(value), null, "text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>
		/// A null fileName or mimeType is kept as null here, which gives a part with no filename
		/// and an empty Content-Type; Unity fills both in, from the field name and the contents.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			containsFiles = true;
			AddPart(fieldName, contents, fileName, mimeType);
		}

		private void AddPart(string fieldName, byte[] value, string fileName, string mimeType)
		{
			names.Add(fieldName);
			values.Add(value);
			fileNames.Add(fileName);
			types.Add(mimeType);
		}

		// A fresh copy each time, its Content-Type matching what data gives now.
		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				for (int i = 0; i < names.Count; i++)
				{
					if (containsFiles)
					{
						Write(stream, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + names[i] + "\"");
						Write(stream, (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "") + "\r\nContent-Type: " + types[i] + "\r\n\r\n");
						stream.Write(values[i], 0, values[i].Length);
						Write(stream, "\r\n");
					}
					else
					{
						Write(stream, (i > 0 ? "&" : "") + WebUtility.UrlEncode(names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(values[i])));
					}
				}
				if (containsFiles)
				{
					Write(stream, "--" + boundary + "--\r\n");
				}
				return stream.ToArray();
			}
		}

		private static void Write(MemoryStream stream, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
