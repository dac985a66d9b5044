/*
 * Supplies the Android-specific values and actions that shared code requests through the platform
 * interface. It returns fixed market, push and log-config settings, makes a best-effort removal of
 * an old folder on external storage, and builds an email carrying the log file and each archived
 * log.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Dependency;
using Android.OS;
using Plugin.Messaging;
using System;
using System.IO;

namespace AutoGRAPHMobile.Droid.Dependency
{
	class AndroidPlatformAgm : IBasePlatformAgm
	{
		#region Implementation IBasePlatformAgm

		public MarketType MarketType => MarketType.GOOGLE_PLAY;

		public PushServerType PushServerType => PushServerType.FCM;

		public string LogConfigPath => "Logs.Ag.NLogDroid.config";

		public void RemoveOldRepository()
		{
			// Any failure, such as unavailable external storage, is swallowed, so callers never
			// see an exception.
			try
			{
				var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
				path = System.IO.Path.Combine(path, "AutoGRAPHMobile");

				if (System.IO.Directory.Exists(path))
				{
					DeleteDirectory(path);
				}
			}
			catch { }
		}

		public IEmailMessage SendEmailAndLogs(string mailto, string caption, string text)
		{
			var builder = new EmailMessageBuilder();
            builder = builder.To(mailto).Subject(caption);

			var fileLog = new Java.IO.File("//data//data//ru.melrera.AutoGRAPHDroidV3//logs//agmlogs.csv");
			builder = builder.WithAttachment(fileLog);

			var dir = new Java.IO.File("//data//data//ru.melrera.AutoGRAPHDroidV3//logs//archives");
			// ListFiles returns null when the folder is missing or unreadable, hence the check
			// below.
			var archFiles = dir.ListFiles();

			if (archFiles != null)
			{
				foreach (var arch in archFiles)
				{
					builder = builder.WithAttachment(arch);
				}
			}

			if (!string.IsNullOrEmpty(text))
			{
				builder = builder.Body(text);
			}

			return builder.Build();
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// Removes subfolders recursively, then files, then the now-empty folder, because
		/// Directory.Delete without recursion fails on a non-empty folder.
		/// </summary>
		private void DeleteDirectory(string path)
		{
			string[] directories = System.IO.Directory.GetDirectories(path);

			if (directories != null && directories.Length > 0)
			{
				foreach (string directory in directories)
				{
					DeleteDirectory(directory);
				}
			}

			string[] files = System.IO.Directory.GetFiles(path);

			if (files != null && files.Length > 0)
			{
				foreach (string file in files)
				{
					System.IO.File.Delete(file);
				}
			}

			System.IO.Directory.Delete(path);
		}

		#endregion
	}
}
