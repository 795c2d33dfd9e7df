/*
 * Holds one downloadable bundle's file name and expected hash, which the manager compares against
 * local or downloaded bytes before keeping a file.
 */
using UnityEngine;

public class DownloadContents {
	public enum DownloadContentsType 
	{ 
		json,
		unity3d,
	};

	public DownloadContents(string filename, string hash) {
		_filename = filename;
		_hash = hash;
	}

	public string GetFilename() {
		return _filename;
	}

	public DownloadContentsType GetDLCType() {
		return _type;
	}

	public string GetHash() {
		return _hash;
	}

	private string _filename;
	private DownloadContentsType _type;
	private string _hash;
}
