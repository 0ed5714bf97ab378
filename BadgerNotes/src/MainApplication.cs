/*
 * Android application class that forces light mode when it is constructed, then initialises the
 * embedded SQLite provider before building the MAUI app through MauiProgram.
 */
using Android.App;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Microsoft.Maui.Hosting;
using SQLitePCL;
using System;
using Application = Android.App.Application;

namespace BadgerNotes
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
        }

        protected override MauiApp CreateMauiApp()
        {
            SQLitePCL.lib.embedded.Init();
            SQLitePCL.Batteries_V2.Init();
            return MauiProgram.CreateMauiApp();
        }
    }
}
