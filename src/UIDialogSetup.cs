using System;
using UnityEngine;

/// <summary>
/// One dialog request as UIDialog shows or queues it.
/// </summary>
public struct UIDialogSetup
{
	public string title;
	public string body;
	public string button0;
	public string button1;
	public string button2;
	public Sprite image;
	public Texture2D bodyImage;
	public bool isReminder;
	public bool isEvent;
	public bool isEventAnnouncement;
	public UIDialog.LocaliseFlags m_localiseFlags;
	public Action<UIDialog.ButtonPressed> action;
}
