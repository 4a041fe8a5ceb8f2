/*
 * Static helpers for normalizing, trimming and joining path strings, and for deleting, hiding and
 * relativizing directories. Most of them only manipulate strings. DeleteDirectory and
 * HideDirectory change the disk, and the Unity path helpers read Application paths.
 */
using UnityEngine;
using System;
using System.IO;

public class FileUtils
{
	public static string ForwardSlashes( string path )
	{
		path = path.Replace ("\\", "/");
		return path;
	}
	
	/// <summary>
	/// Removes at most one trailing slash and then one trailing backslash, so "dir//" becomes
	/// "dir/".
	/// </summary>
	public static string RemoveTrailingSeparator( string original )
	{
		if( original.EndsWith( "/" ) )
		{
			original = original.Substring(0, original.LastIndexOf("/"));
		}
		if( original.EndsWith( "\\" ) )
		{
			original = original.Substring(0, original.LastIndexOf("\\"));
		}
		
		return original;
	}

	public static string GetStreamingAssetsPath( string relativePath )
	{
		string path = Path.Combine( Application.streamingAssetsPath, relativePath );
		return path;
	}

	public static string GetResourcesPath( string relativePath )
	{
		string path = Path.Combine( Application.dataPath, "Resources/" + relativePath );
		return path;
	}

	/// <summary>
	/// "a/b/c.txt" gives "c.txt". A path that ends in a separator, such as "a/b/", is returned
	/// unchanged because nothing follows it. Forward slashes are checked first, so a mixed path
	/// like "a\\b/c" is split at the slash.
	/// </summary>
	public static string FileNameOnly( string path )
	{
		if ( path.Contains("/") )
		{
			int lastIndex = path.LastIndexOf("/") + 1;
			
			if (path.Length > lastIndex)
			{
				path = path.Substring(lastIndex);
			}
		}
		else if( path.Contains("\\") )
		{
			int lastIndex = path.LastIndexOf("\\") + 1;
			
			if (path.Length > lastIndex)
			{
				path = path.Substring(lastIndex);
			}
		}
		
		return path;
	}
	
	public static string ResourcesPath()
	{
		return Path.Combine( Application.dataPath, "Resources/" );
	}
	
	/// <summary>
	/// Trims one trailing separator from original and ensures exactly one joins the parts:
	/// "assets/" plus "x" gives "assets/x". added must be non-empty because its first character is
	/// read.
	/// </summary>
	public static string AppendPath( string original, string added )
	{
		if( original.EndsWith( "/" ) )
		{
			original = original.Substring( 0, original.LastIndexOf("/") );
		}
		if( original.EndsWith( "\\" ) )
		{
			original = original.Substring( 0, original.LastIndexOf("\\") );
		}
		if ( added[ 0 ] != '/' && added[ 0 ] != '\\' )
		{
			added = "/" + added;
		}
		
		return original + added;
	}
	
	/// <summary>
	/// Clears file attributes so read-only files can be deleted, then deletes depth-first so each
	/// directory is empty before its own non-recursive delete.
	/// </summary>
	public static void DeleteDirectory( string target_dir )
	{
		string[] files = Directory.GetFiles( target_dir );
		string[] dirs = Directory.GetDirectories( target_dir );
		
		foreach( string file in files )
		{
			File.SetAttributes( file, FileAttributes.Normal );
			File.Delete( file );
		}
		
		foreach( string dir in dirs )
		{
			DeleteDirectory( dir );
		}
		
		try
		{
			Directory.Delete( target_dir, false );
		}
		catch( IOException )
		{
			// If the plain delete fails, a recursive delete is tried; a second failure propagates
			// to the caller.
			Directory.Delete( target_dir, true );
		}
		catch( UnauthorizedAccessException )
		{
			Directory.Delete( target_dir, true );
		}
	}
	
	/// <summary>
	/// Makes a relative URI or URL from an absolute base path and an absolute destination path.
	/// </summary>
	/// <param name="fromPath">Contains the directory that defines the start of the relative path.</param>
	/// <param name="toPath">Contains the path that defines the endpoint of the relative path.</param>
	/// <returns>The relative path from the start directory to the end path.</returns>
	/// <exception cref="ArgumentNullException"></exception>
	public static string MakeRelativePath(string fromPath, string toPath)
	{
		// Empty strings also raise ArgumentNullException.
		if (string.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
		if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");
		
		string relativePath = string.Empty;
		try
		{
			Uri fromUri = new Uri(fromPath);
			Uri toUri = new Uri(toPath);
			
			// Paths with different schemes cannot be related, so the destination is returned as
			// given.
			if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.
			
			Uri relativeUri = fromUri.MakeRelativeUri(toUri);
			relativePath = Uri.UnescapeDataString(relativeUri.ToString());
			
			if (toUri.Scheme.ToUpperInvariant() == "FILE")
			{
				// Uri output uses forward slashes; file paths are converted to the platform
				// separator.
				relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			}
		}
		catch (Exception ex)
		{
			// Any failure, for example a relative input that Uri cannot parse, is rethrown as a
			// plain Exception carrying only the message.
			throw new Exception("Error - FileUtils.MakeRelativePath(): " + ex.Message);
		}
		return relativePath;
	}

	public static void HideDirectory( string path )
	{
		string parent = Path.GetDirectoryName( path );
		string name = Path.GetFileName( path );
		// Renames in place with a dot prefix: "/a/b" becomes "/a/.b".
		Directory.Move( path, Path.Combine( parent, "." + name ) );
	}

	public static string CombinePath( string first, string second )
	{
		return CombinePath( new string[] { first, second } );
	}
	
	public static string CombinePath( string first, string second, string third )
	{
		return CombinePath( new string[] { first, second, third } );
	}

	public static string CombinePath( string first, string second, string third, string forth )
	{
		return CombinePath( new string[] { first, second, third, forth } );
	}
	
	/// <summary>
	/// Folds the parts left to right with Path.Combine starting from an empty string. A rooted part
	/// discards everything before it.
	/// </summary>
	public static string CombinePath( params string[] paths )
	{
		string combinedPath = string.Empty;
		foreach( string path in paths )
		{
			combinedPath = Path.Combine( combinedPath, path );
		}
		return combinedPath;
	}
}
