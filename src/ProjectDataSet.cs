/*
 * Holds two folder paths, each set at construction to the root of the drive holding the system
 * folder.
 */
using System;
using System.IO;

namespace ProjectPRIRATIX
/* Define the global settings in this app. */
{
	public sealed class ProjectDataSet
	{
		public string strSelectFolder;
		public string strWriteFolder;
		
		public ProjectDataSet()
		{
			this.strSelectFolder = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System) + "/");
			this.strWriteFolder  = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System) + "/");
		}
	}
}
