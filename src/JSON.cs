/*
 * Parses JSON text in one character pass into nested Hashtables and ArrayLists, keeping every
 * value, numbers included, as a string. The hierarchy list works as a stack: an opening brace or
 * bracket pushes the enclosing container, and a closing one pops it back. The loop skips the first
 * and last characters, so the outermost object becomes the returned root Hashtable.
 */
using UnityEngine;
using System.Collections;

// JSON Parser
public class JSON : MonoBehaviour {

	public static Hashtable ParseJSON(string json){
		Hashtable data = new Hashtable();
		ArrayList hierarchy = new ArrayList();
		
		ArrayList arrayData = new ArrayList();
		const char stringDelim = '"';
		bool inString = false;
		
		bool passedString = false;
		string currentString = "";
		string key = "";
		bool isArray = false;
		
		for(int i = 1; i < json.Length-1; i++){
			char chr = json[i];
			if(chr == stringDelim){
				// Toggle inString
				if(inString){
					inString = false;
					passedString = true;
				}else{
					inString = true;
					currentString = "";
				}
			}else if(inString){
				currentString += chr;
			}else if(chr == '{' ){
				// An object inside an array becomes a new Hashtable appended to it, with the array
				// pushed so the closing brace returns to it.
				if(isArray){
					data = new Hashtable();
					arrayData.Add(data);
					hierarchy.Add(arrayData);
					isArray = false;				
				}else{
					// An object value is stored under the pending key, and the parent is pushed
					// before descending.
					data[key] = new Hashtable();
					hierarchy.Add(data);
					data = (Hashtable)data[key];
					key = "";
				}
			}else if(chr == '[' ){
				if(isArray){
					arrayData.Add(new ArrayList());
					hierarchy.Add(arrayData);
					arrayData = (ArrayList)arrayData[arrayData.Count-1];
				}else{
					arrayData = new ArrayList();
					hierarchy.Add(data);
					data[key] = arrayData;
					key = "";
				}
				isArray = true;
			}else if(chr == ']' || chr == '}'){
				// A value is stored only after a quoted string or a bare value was read.
				if(passedString || currentString != ""){
					if(isArray){
						arrayData.Add(currentString);
					}else{
						data[key] = currentString;
						key = "";
					}
					passedString = false;
					currentString = "";
				}
				
				object temp = hierarchy[hierarchy.Count-1];
				hierarchy.RemoveAt(hierarchy.Count-1);
				
				if(temp is Hashtable){
					data = (Hashtable)temp;
					isArray = false;
				}else{
					arrayData = (ArrayList)temp;
					isArray = true;
				}
			}else if(chr == ':'){
				// The text read so far becomes the key for the next value.
				key = currentString;
				passedString = false;
				currentString = "";
			}else if(chr == ','){
				if(passedString || currentString != ""){
					if(isArray){
						arrayData.Add(currentString);
					}else{
						data[key] = currentString;
						key = "";
					}
					passedString = false;
					currentString = "";
				}
			}else if(!char.IsWhiteSpace(chr)){
				currentString += chr;
				// This will read in numbers and "truesfalsesnulls"; whitespace between tokens is skipped
			}
		}
		
		// Stores a final value that was not followed by a closing delimiter inside the scanned
		// range.
		if(passedString || currentString != ""){
			if(isArray){
				arrayData.Add(currentString);
			}else{
				data[key] = currentString;
				key = "";
			}
			passedString = false;
		}
		
		return data;
	}
}
