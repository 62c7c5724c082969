using System;
using UnityEngine;
using System.Collections;

// XMLParser: Temporary Solution to parse XML
	public class XMLNode : Hashtable{
	
		// Return the specified node at the path
		public XMLNodeList GetNodeList(string path){
			return (XMLNodeList)GetObject(path);
		}
		
		// Return the specified node at the path
		public XMLNode GetNode(string path){
			return (XMLNode)GetObject(path);
		}
		
		// Return the value of the specified node at the path
		public string GetValue(string path){
			return (GetObject(path) as string);
		}
		
		// Return the object of the specified node at the specified path
		private object GetObject(string path){
			// A path such as "a>b>0>c" walks child names; right after a list, the next part is
			// parsed as its index.
			string[] nodeNames = path.Split('>');
			XMLNode node = this;
			XMLNodeList nodeList = null;
			bool setNode = false;
			
			for(int i = 0; i < nodeNames.Length; i++){
				if(setNode){
					node = (XMLNode)nodeList[int.Parse(nodeNames[i])];
					setNode = false;
				}else{
					object data = node[nodeNames[i]];
					if(data is ArrayList){
						// This cast only works when the stored list really is an XMLNodeList; a
						// plain ArrayList throws.
						nodeList = (XMLNodeList)data;
						setNode = true;
					}else if(i != nodeNames.Length - 1){
						string unsuccessfulSearch = "";
						for(int ii = 0; ii <= i; ii++)
							unsuccessfulSearch += ">" + nodeNames[ii];
						Debug.Log("xml path search truncated. Wanted: " + path + " got: " + unsuccessfulSearch);
						return data;
					}else{
						return data;
					}
					
				}
			}
			
			if(setNode)
				return nodeList;
			else
				return node;
			
		}
	}
	
	public class XMLNodeList : ArrayList{
	}
