/*
 * Holds one master-server HostData entry through a plain property.
 */
using UnityEngine;

public class ServerInfo : MonoBehaviour {
	
	private HostData _hostData;
	
	public HostData hostData {
		get { return _hostData; }
		set { _hostData = value; }
	}
	
}
