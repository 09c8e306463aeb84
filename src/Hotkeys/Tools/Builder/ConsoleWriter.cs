/*
 * Redirects text written through a TextWriter to two events instead of a buffer. Every Write
 * overload raises OnConsoleWrite, and every WriteLine overload raises OnConsoleWriteLine, each
 * with the value already turned into a string. None of the overrides call the StringWriter base,
 * so text sent through them never reaches the inherited buffer. Subscribers decide how to show the
 * text and where a line ends.
 */
using System;
using System.IO;

namespace Hotkeys.Tools.Builder
{
	public class ConsoleWriter : StringWriter
	{
		public ConsoleWriter() : base()
		{
		}
		/// <summary>
		/// Raised with the text of each Write call. Both events are invoked without a null check,
		/// so handlers must be subscribed before the first write.
		/// </summary>
		public event ConsoleWriteEvent OnConsoleWrite;
		/// <summary>
		/// Raised once per WriteLine call with the line's text, and the newline itself is not
		/// included, so WriteLine("ab") delivers "ab".
		/// </summary>
		public event ConsoleWriteLineEvent OnConsoleWriteLine;



		public override void Write(bool value) {
			OnConsoleWrite(value.ToString());
		}
		/// <summary>
		/// The string constructor turns a null array into an empty string, so the event still fires
		/// with "".
		/// </summary>
		public override void Write(char[] buffer) {
			OnConsoleWrite(new string(buffer));
		}
		public override void Write(decimal value) {
			OnConsoleWrite(value.ToString());
		}
		public override void Write(double value) {
			OnConsoleWrite(value.ToString());
		}
		public override void Write(char value) {
			OnConsoleWrite(value.ToString());
		}
		/// <summary>
		/// The string constructor throws if index and count run past the end of buffer, before any
		/// handler is called.
		/// </summary>
		public override void Write(char[] buffer, int index, int count) {
			OnConsoleWrite(new string(buffer, index, count));
		}
		public override void Write(float value) {
			OnConsoleWrite(value.ToString());
		}
		public override void Write(int value) {
			OnConsoleWrite(value.ToString());
		}
		public override void Write(long value) {
			OnConsoleWrite(value.ToString());
		}
		/// <summary>
		/// Convert.ToString turns null into an empty string, so a null object still raises the
		/// event with "".
		/// </summary>
		public override void Write(object value) {
			OnConsoleWrite(Convert.ToString(value));
		}
		/// <summary>
		/// Formatting happens here, so a bad format string throws FormatException before any
		/// handler sees text.
		/// </summary>
		public override void Write(string format, object arg0) {
			OnConsoleWrite(String.Format(format, arg0));
		}
		public override void Write(string format, object arg0, object arg1) {
			OnConsoleWrite(String.Format(format, arg0, arg1));
		}
		public override void Write(string format, object arg0, object arg1, object arg2) {
			OnConsoleWrite(String.Format(format, arg0, arg1, arg2));
		}
		public override void Write(string format, params object[] arg) {
			OnConsoleWrite(String.Format(format, arg));
		}
		/// <summary>
		/// Null is sent as an empty string, so handlers never receive null from this overload.
		/// </summary>
		public override void Write(string value) {
			OnConsoleWrite(value ?? "");
		}
		public override void Write(uint value) {
			OnConsoleWrite(value.ToString());
		}
		public override void Write(ulong value) {
			OnConsoleWrite(value.ToString());
		}
		/// <summary>
		/// A bare WriteLine still raises OnConsoleWriteLine with an empty string, so an empty line
		/// can be told apart from no output.
		/// </summary>
		public override void WriteLine() {
			OnConsoleWriteLine("");
		}
		public override void WriteLine(bool value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(char value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(char[] buffer) {
			OnConsoleWriteLine(new string(buffer));
		}
		public override void WriteLine(char[] buffer, int index, int count) {
			OnConsoleWriteLine(new string(buffer, index, count));
		}
		public override void WriteLine(decimal value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(double value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(float value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(int value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(long value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(object value) {
			OnConsoleWriteLine(Convert.ToString(value));
		}
		public override void WriteLine(string format, object arg0) {
			OnConsoleWriteLine(String.Format(format, arg0));
		}
		public override void WriteLine(string format, object arg0, object arg1) {
			OnConsoleWriteLine(String.Format(format, arg0, arg1));
		}
		public override void WriteLine(string format, object arg0, object arg1, object arg2) {
			OnConsoleWriteLine(String.Format(format, arg0, arg1, arg2));
		}
		public override void WriteLine(string format, params object[] arg) {
			OnConsoleWriteLine(String.Format(format, arg));
		}
		public override void WriteLine(string value) {
			OnConsoleWriteLine(value ?? "");
		}
		public override void WriteLine(uint value) {
			OnConsoleWriteLine(value.ToString());
		}
		public override void WriteLine(ulong value) {
			OnConsoleWriteLine(value.ToString());
		}
	}
}
