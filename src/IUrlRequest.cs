/*
 * Describes a URL request: its address, response, error text, progress and start call.
 */
using UnityEngine;


public interface IUrlRequest
{
	string Url{ get; set; }
	
	string ResponseText{ get; set; }

 	string ErrorText{ get; set; }
			
	float Progress{ get; }
	
	void startRequest( string encryptionType );
}
