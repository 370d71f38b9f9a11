/*
 * Holds one bundle's relative path, its file name without extension, and its parsed version hash.
 */
using System.IO;
using UnityEngine;

public class ABHashSet 
{
	public string path;
	public string name;
	public Hash128 hash;

	public ABHashSet(string _path,string _hash)
	{
		path = _path;
		name = Path.GetFileNameWithoutExtension (_path);
		hash = Hash128.Parse (_hash);
	}
}
