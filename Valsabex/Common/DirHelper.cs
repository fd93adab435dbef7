/*
 * Small file-system helpers that pick an unused random file name in a directory, return the temp
 * directory path and total a directory's file sizes.
 */
using System.IO;

namespace Valsabex.Common
{
	public class DirHelper
	{
		public static string GetUniqueFileName( string pDirPath, string pExtension )
		{
			string filePath;
			do
			{
				// Random names are retried until no file exists at that path.
				filePath = Path.Combine( pDirPath, Path.ChangeExtension( Path.GetRandomFileName(), pExtension ) );
			}
			while ( File.Exists( filePath ) ) ;

			return filePath;
		}

		public static string GetTempDir()
		{
			return Path.GetTempPath();
		}

		public static long GetDirectorySize( string pDirPath )
		{
			// Only files directly in pDirPath are counted, since subdirectories are not searched.
			string[] files = Directory.GetFiles( pDirPath, "*.*" );
			long size = 0;
			for ( int i = 0; i < files.Length; i++ )
			{
				FileInfo fi = new FileInfo( files[i] );
				size += fi.Length;
			}
			return size;
		}
	}
}
