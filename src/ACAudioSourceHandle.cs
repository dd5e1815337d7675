/*
 * Identifies a sound by an Id taken from its hash code; IsValid asks ACSoundMgr whether that
 * source is still active.
 */
using UnityEngine;
using EasyButtons;

public class ACAudioSourceHandle
{
	public enum SourceState
	{
		Normal,
		FadeIn,
		FadeOut
	}

	public SourceState State { get; protected set; }
	public int Id { get; private set; }
	public bool IsValid
	{
		get { return ACSoundMgr.IsSoundSourceActive(this); }
		private set { }
	}

	public ACAudioSourceHandle()
	{
		Id = this.GetHashCode();
	}
}
