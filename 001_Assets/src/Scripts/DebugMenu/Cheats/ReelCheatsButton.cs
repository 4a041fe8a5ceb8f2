/*
 * Button behaviour for the reel cheat panel, chosen by the object's name. "List" buttons open
 * their reel's dropdown, and "Cheat" buttons pick a symbol by parsing their label. While enabled,
 * each button resets its label to "Reel N" at the end of every spin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.pellano.slingo.events;

public class ReelCheatsButton : MonoBehaviour {

	public int ColumnNumber;
	public ReelCheats ParentReelCheats;

	/// <summary>
	/// This is the NGUI click message, so it runs without a registered delegate.
	/// </summary>
	private void OnClick()
	{
		// A name containing both "List" and "Cheat" is handled as a dropdown button.
		if( transform.name.Contains("List" ) )
		{
			UILabel buttonLabel = base.gameObject.GetComponentInChildren<UILabel>();
			ParentReelCheats.OnDropdownClick( ColumnNumber, buttonLabel );
		}
		else if( transform.name.Contains("Cheat") )
		{
			UILabel buttonLabel = base.gameObject.GetComponentInChildren<UILabel>();
			// The label holds a SymbolType name written by ReelCheats.Start, so it parses back to
			// the same symbol.
			SymbolType symbolType = (SymbolType)Enum.Parse( typeof(SymbolType) , buttonLabel.text );
			ParentReelCheats.OnGridItemClick( ColumnNumber, symbolType );
		}
	}

	public void OnEnable()
	{
		EventDispatcher.AddListener( SlingoEventType.SPIN_END, OnSpinEnd );
	}

	public void OnDisable()
	{
		EventDispatcher.RemoveListener( SlingoEventType.SPIN_END, OnSpinEnd );
	}

	/// <summary>
	/// After each spin the label shows the reel number counted from 1. For example, column 0 shows
	/// "Reel 1".
	/// </summary>
	void OnSpinEnd( IEvent e )
	{
		UILabel buttonLabel = base.gameObject.GetComponentInChildren<UILabel>();
		if( buttonLabel != null )
		{
			buttonLabel.text = ("Reel "+(ColumnNumber+1));
		}
	}
}
