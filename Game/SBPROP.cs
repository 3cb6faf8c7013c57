/*
 * Holds a read-only id, key and untyped value set once in the constructor, and renders them as
 * hand-built JSON text. The value is serialized by testing its runtime type against bool, int,
 * float, Vector3, List<int> and string in turn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

public class SBPROP {

	private uint _id;
	private string _key;
	private object _value;

	public SBPROP(uint id, string key, object value){
		this._id = id;
		// All whitespace anywhere in the key is removed, so "max hp" becomes "maxhp".
		this._key = Regex.Replace(key, @"\s+", string.Empty);
		this._value = value;
	}

	public uint id{
		get{ return this._id; }
	}
	public string key{
		get{ return this._key; }
	}
	public object value{
		get{ return this._value; }
	}
		
	public string toJson(bool onlyValuePair = false){
		if(!onlyValuePair){
			return "{\"" + this._key + "\":" + valueToJson() + ",\"_id\":" + this._id +"}";
		}else{
			// The pair-only form ends with a comma so pairs can be concatenated, e.g. key "hp",
			// value 3 gives "hp":3,.
			return "\"" + this._key + "\":" + valueToJson() + ",";
		}
	}

	private string valueToJson(){
		if(this._value is bool){
			return (bool)this._value == true ? "true" : "false";
		}else if(this._value is int){
			return (int)this._value+"";
		}else if(this._value is float){
			// Invariant culture keeps a dot decimal separator whatever the device locale.
			return  ((float)this._value).ToString(CultureInfo.InvariantCulture);
		}else if(this._value is Vector3){
			// A Vector3 becomes one quoted comma-separated string such as "1,2.5,0", not a JSON
			// array.
			string str = "\"";
				str += ((Vector3)this._value).x.ToString(CultureInfo.InvariantCulture) + ",";
				str += ((Vector3)this._value).y.ToString(CultureInfo.InvariantCulture) + ",";
				str += ((Vector3)this._value).z.ToString(CultureInfo.InvariantCulture);
			str += "\"";
			return str;
		}else if(this._value is List<int>){
			string str = "[";
				foreach(int n in (List<int>)this._value){
					// A length above 1 means a number already follows the opening bracket, so a
					// separator is needed.
					if(str.Length > 1){
						str += ",";
					}
					str += n;
				}
			 str += "]";
			 return str;
		}else if(this._value is string){
			return "\"" + (string)this._value + "\"";
		}
		// Any other type, including null, yields this marker text instead of a JSON value.
		return "UNKOWN DATA TYPE!";
	}

}
