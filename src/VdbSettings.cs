using System;

namespace VirtualDubBatcher
{
	// Settings saved by FormMain on closing and read back at the next start
	public class VdbSettings
	{
		public String VirtualDubExePath;
		public String VcfTemplate;
		public String OutputDir;
		public bool Recursive;
		public bool SkipIncluded;
		public String OutFilenameTemplate;
	}
}
