/*
 * Pulls tags one at a time from an XML string by plain text search, with idx keeping the position
 * between calls. Read takes the text between the next '<' and '>', strips a leading '/' for
 * closing tags, and for opening tags stores the trimmed text up to the next '<'; "<a> hi </a>"
 * gives tagName "a" with content "hi", then a closing "a".
 */
using System;

public class TinyXmlReader {
	int idx;
	string xmlString = string.Empty;
	public string tagName = string.Empty;
	public string content = string.Empty;
	public bool isOpeningTag;

	public TinyXmlReader(string newXmlString) {
		xmlString = newXmlString;
	}

	public bool Read() {
		idx = xmlString.IndexOf("<", idx);
		if(idx == -1) {
			return false;
		}
		
		idx++;
		int endIdx = xmlString.IndexOf(">", idx);
		if(endIdx == -1) {
			return false;
		}
		
		tagName = xmlString.Substring(idx, endIdx-idx);
		idx = endIdx;
		
		if(tagName.StartsWith("/")) {
			isOpeningTag = false;
			tagName = tagName.Remove(0,1);
		} else {
			isOpeningTag = true;
		}
		
		if(isOpeningTag) {
			int endContent = xmlString.IndexOf("<", idx);
			if(endContent == -1) {
				return false;
			}
			content = xmlString.Substring(idx+1, endContent-idx-1);
			content = content.Trim();
		}
		return true;
	}

	/// <summary>
	/// Returns false on the closing tag named endingTag, so a while loop over it stops at the end
	/// of that element.
	/// </summary>
	public bool Read(string endingTag) {
		bool readSuccess = Read();
		if(tagName == endingTag && isOpeningTag == false) {
			readSuccess = false;
		}
		return readSuccess;
	}
}
