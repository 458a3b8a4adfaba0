/*
 * Title screen that builds three centred captions on Initialize, plays the intro sound and draws
 * the captions each frame. On Enter or a left click it removes itself from the screen manager and
 * adds a DungeonLoad screen. With the debug flag set, that swap happens on the first input update
 * and the sound is skipped.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Audio;
using SFML.Window;

namespace privalia
{
public class Titlescreen : Screen
{
    private Text teltavel;
    private Text maintitle;
    private Text anykey;
    
    private bool debug = false;
    
    public Titlescreen() : base(){}
    
    public override void Initialize()
    {
        // The anchor is the window centre raised 50 pixels; the captions sit 100 above and 300
        // below it.
        Vector2f center = new Vector2f(Screenmanager.App.Size.X/2, Screenmanager.App.Size.Y/2 - 50);
        maintitle = new Text("IRON HONX",TextManager.GetFont(Fonts.squib), 190);
        // Setting the origin to half the local bounds makes Position the text's centre rather than
        // its top-left.
        maintitle.Origin = new Vector2f(maintitle.GetLocalBounds().Width/2, maintitle.GetLocalBounds().Height/2);
        maintitle.Position = center;
        
        teltavel = new Text("TELTAVEL GAMES PRESENTS", TextManager.GetFont(Fonts.Default), 30);
        teltavel.Origin = new Vector2f(teltavel.GetLocalBounds().Width/2, teltavel.GetLocalBounds().Height/2);
        teltavel.Position = new Vector2f(center.X, center.Y - 100);
        teltavel.Color = new Color(160,160,160);
        
        anykey = new Text("Press enter", TextManager.GetFont(Fonts.Default), 30);
        anykey.Origin = new Vector2f(anykey.GetLocalBounds().Width/2, anykey.GetLocalBounds().Height/2);
        anykey.Position = new Vector2f(center.X, center.Y + 300);
        anykey.Color = new Color(160,160,160);
        
        if(!debug) AudioManager.PlaySound("guitar_intro");
        
        base.Initialize();
    }
    
    public override void UpdateInput(int elapsedTime)
    {
        if(InputManager.PressKey(Keyboard.Key.Return) || InputManager.MouseLeftClick || debug)
        {
            Screenmanager.RemoveScreen(this);
            Screenmanager.AddScreen(new DungeonLoad());
        }
        
        base.UpdateInput(elapsedTime);
    }
    
    public override void Draw2D(int elapsedTime)
    {
		DrawManager.Draw(teltavel);
        DrawManager.Draw(maintitle);
        DrawManager.Draw(anykey);
        
        base.Draw2D(elapsedTime);
    }
}
}
