/*
 * Holds one name and value pair with an encoded flag, which both shorter constructors set to true;
 * only the value can change after construction.
 */
namespace ODataProvider {
internal class NameValuePair {
public NameValuePair() : this("", "", true) { }
public NameValuePair(string name, string value) : this(name, value, true) { }
public NameValuePair(string name, string value, bool encoded) { 
this.name = name;
 this.value = value; 
this.encoded = encoded; 
}
public string Name() {
return name; 
}
public string Value() {
return value; 
}
public bool Encoded() {
return encoded; 
}
public void SetValue(string value) {
this.value = value; 
}
private string name, value; 
private bool encoded;
}
}
