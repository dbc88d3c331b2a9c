/*
 * Declares a callback that receives friends-event data, and an event payload interface with error
 * text, response text and string key-value data.
 */
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

public delegate void FriendsEvent( FriendsEventData eData );


public interface IEventData
{
	 string ErrorText {get;set;}
			
	 string ResponseText{get;set;}
	
					
	 void setVal( string key, string obj );
	 
	 string getVal( string key );
	
	 int getValAsInt( string key );
			
	 Dictionary<string, string> Data{get;set;}
}
