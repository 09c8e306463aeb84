using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Xml;

namespace HotKeysLib
{
	/// <summary>
	/// Writes [Serializable] objects to XML files and reads them back. Types are matched by their
	/// simple assembly name, so a file stays readable after the assembly's version changes.
	/// </summary>
	public class LaxSerialization
	{
		private LaxSerialization()
		{
		}

		/// <summary>
		/// Writes the object to the file, replacing it. A failure throws.
		/// </summary>
		public static void LaxSerialize(object graph, string filename)
		{
			LaxSerialize(graph, filename, false);
		}

		/// <summary>
		/// Writes the object to the file, replacing it. With reportErrorsOnly a failure is written
		/// to the console instead of thrown.
		/// </summary>
		public static void LaxSerialize(object graph, string filename, bool reportErrorsOnly)
		{
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				using (XmlWriter writer = XmlWriter.Create(filename, settings))
				{
					createSerializer().WriteObject(writer, graph);
				}
			}
			catch (Exception e)
			{
				if (!reportErrorsOnly)
					throw;
				Console.WriteLine("Unable to write {0} because: {1}", filename, e.Message);
			}
		}

		/// <summary>
		/// Reads the object from the file. Returns null when the file is missing or cannot be read.
		/// </summary>
		public static object LaxDeserialize(string filename)
		{
			try
			{
				using (FileStream stream = File.OpenRead(filename))
				{
					return createSerializer().Deserialize(stream);
				}
			}
			catch
			{
				return null;
			}
		}

		private static NetDataContractSerializer createSerializer()
		{
			NetDataContractSerializer serializer = new NetDataContractSerializer();
			serializer.AssemblyFormat = FormatterAssemblyStyle.Simple;
			return serializer;
		}
	}
}
