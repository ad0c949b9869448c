/*
 * Adds ILog extensions that put the caller's file, line and member in front of each message,
 * append optional data as indented JSON, and write at Info, Warn or Error level. The caller
 * details are filled in by the compiler attributes at each call site and passed along explicitly,
 * so they name the original caller and not these helpers. Each message is the caller details, then
 * " :: ", then the text and the data.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class PluginLog
	{
		/// <summary>
		/// StartMethod and FinishMethod write "Start" or "Finish" at Info level for the calling
		/// method.
		/// </summary>
		public static void StartMethod(this ILog log,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			DebugInfo(log, "Start", null, functionName, lineNumber, filename);
		}

		public static void FinishMethod(this ILog log,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			DebugInfo(log, "Finish", null, functionName, lineNumber, filename);
		}

		public static void DebugInfo(this ILog log,
			string text = "",
			object data = null,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Info);
		}

		public static void DebugWarn(this ILog log,
			string text = "",
			object data = null,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Warn);
		}

		public static void DebugError(this ILog log,
			string text,
			Exception ex,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			// This overload writes the exception's message, its inner exception's message and its
			// stack trace.
			LogMessage(BaseMessage(functionName, lineNumber, filename), text + ": ERROR: " + ex.Message + Environment.NewLine +
				ex.InnerException?.Message + Environment.NewLine + " StackTrace: " + ex?.StackTrace, log.Error);
		}

		public static void DebugError(this ILog log,
			string errorText = "",
			object data = null,
			[CallerMemberName] string functionName = "",
			[CallerLineNumber] long lineNumber = 0,
			[CallerFilePath] string filename = "")
		{
			LogMessage(BaseMessage(functionName, lineNumber, filename), $"{ errorText }: ERROR: { errorText }:{ Serialize(data)}", log.Error);
		}

		/// <summary>
		/// Null data adds nothing. Other data is put on a new line as indented JSON with enums
		/// written as names, and reference loops such as entity back-references are skipped.
		/// </summary>
		private static string Serialize(object data) => data == null ? string.Empty : "\n" + JsonConvert.SerializeObject(data, _jsonSerializerSettings);

		private static void LogMessage(string baseMessage, string content, Action<string> logMethod)
		{
			logMethod?.Invoke(baseMessage + " :: " + content);
		}

		private static string BaseMessage(string functionName, long lineNumber, string filename)
		{
			// Path.GetFileName keeps only the file name of the full source path that the caller
			// attribute supplies.
			return $"(File: {Path.GetFileName(filename)}, line: {lineNumber}), Function :: {functionName}";
		}

		// сделаем форматирование ->  без фигулярных скобок не обойтись, т.к. нужен конструктор и список конвертеров без них не создашь :(
		private static readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings()
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Formatting = Formatting.Indented,
			Converters = new List<JsonConverter>() { new StringEnumConverter() }
		};
	}
}
