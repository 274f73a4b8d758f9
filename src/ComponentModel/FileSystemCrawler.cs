using System;
using System.IO;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Walks directory trees and hands each file with one of the wanted extensions to a callback.
	/// </summary>
	public class FileSystemCrawler
	{
		/// <summary>
		/// Called for each file found.
		/// </summary>
		/// <param name="file">The file found.</param>
		/// <returns>True when the file was taken, false when it was skipped; the crawl goes on
		/// either way.</returns>
		public delegate bool CrawlerCallBack(FileInfo file);

		/// <summary>
		/// Construct a crawler.
		/// </summary>
		public FileSystemCrawler()
		{
		}

		/// <summary>
		/// Crawls the directories in order, each with all its subdirectories (the files of a
		/// directory before its subdirectories). Directories that do not exist are skipped.
		/// </summary>
		/// <param name="directories">The directories to crawl.</param>
		/// <param name="extensions">The extensions wanted, with or without the dot ("dll"); case
		/// is ignored. Null or empty wants every file.</param>
		/// <param name="callBack">Called for each file found.</param>
		public void Crawl(string[] directories, string[] extensions, CrawlerCallBack callBack)
		{
			if (directories == null)
				return;

			foreach (string directory in directories)
			{
				if (directory == null || directory.Length == 0)
					continue;

				DirectoryInfo directoryInfo = new DirectoryInfo(directory);
				if (!directoryInfo.Exists)
					continue;

				CrawlDirectory(directoryInfo, extensions, callBack);
			}
		}

		private void CrawlDirectory(DirectoryInfo directory, string[] extensions, CrawlerCallBack callBack)
		{
			foreach (FileInfo file in directory.GetFiles())
			{
				if (IsWanted(file, extensions))
					callBack(file);
			}

			foreach (DirectoryInfo subdirectory in directory.GetDirectories())
				CrawlDirectory(subdirectory, extensions, callBack);
		}

		private static bool IsWanted(FileInfo file, string[] extensions)
		{
			if (extensions == null || extensions.Length == 0)
				return true;

			string fileExtension = file.Extension.TrimStart('.');
			foreach (string extension in extensions)
			{
				if (extension != null && string.Compare(fileExtension, extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
	}
}
