// Stand-in for VirtualDub, the Windows host program that runs the job lists VirtualDubBatcher writes.
// It is not VirtualDub and encodes nothing: started as "VirtualDub.exe /r", it reads the job list
// named after itself beside it (VirtualDub.jobs) and prints each job's name, input and output,
// then how many jobs it read.
using System;
using System.IO;
using System.Reflection;

namespace VirtualDub
{
	static class Program
	{
		static int Main( String[] args )
		{
			String exe = Assembly.GetExecutingAssembly().Location;
			String jobFile = Path.Combine( Path.GetDirectoryName( exe ), Path.GetFileNameWithoutExtension( exe ) + ".jobs" );
			if (Array.IndexOf( args, "/r" ) < 0)
			{
				Console.Error.WriteLine( "VirtualDub stand-in: only '/r' (run the job list) is offered." );
				return 1;
			}
			if (!File.Exists( jobFile ))
			{
				Console.Error.WriteLine( String.Format( "Job list '{0}' not found.", jobFile ) );
				return 1;
			}
			int count = 0;
			foreach (String line in File.ReadAllLines( jobFile ))
			{
				if (line.StartsWith( "// $job " ))
				{
					count++;
					Console.WriteLine( Quoted( line ) );
				}
				else if (line.StartsWith( "// $input " ))
				{
					Console.WriteLine( "  input:  " + Quoted( line ) );
				}
				else if (line.StartsWith( "// $output " ))
				{
					Console.WriteLine( "  output: " + Quoted( line ) );
				}
			}
			Console.WriteLine( String.Format( "{0} jobs read from '{1}'.", count, jobFile ) );
			return 0;
		}

		// The text between the first and the last quote of a line
		static String Quoted( String line )
		{
			int start = line.IndexOf( '"' ) + 1;
			return line.Substring( start, line.LastIndexOf( '"' ) - start );
		}
	}
}
