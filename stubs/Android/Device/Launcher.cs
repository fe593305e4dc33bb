// Stands in for Android's app launcher: starts the head's activity marked MainLauncher (OnCreate,
// then OnStart) on the UI loop, with Firebase issuing a first token, and gives back the screen that
// shows it and takes commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidStandIn
{
    public static class Launcher
    {
        /// <summary>The running app's assemblies: its head and all that it references.</summary>
        internal static Assembly[] AppAssemblies { get; private set; } = Array.Empty<Assembly>();

        /// <summary>The running app's head.</summary>
        internal static Assembly Head { get; private set; }

        /// <summary>
        /// The console start: shows the app's screen on standard output and runs the commands read
        /// from standard input, one a line, until "quit" or the end of the input.
        /// </summary>
        public static void Run(Assembly head)
        {
            using var screen = Start(head);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine($"> {line}");
                if (line == "quit") break;
                screen.Send(line);
                screen.Settle();
            }
        }

        /// <summary>Starts the app whose head is the given assembly; the screen shows its first page when this returns.</summary>
        public static Screen Start(Assembly head)
        {
            Screen.Current?.Dispose();
            Head = head;
            AppAssemblies = LoadApp(head);
            var activityType = head.GetTypes().Single(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ResetDevice();

            var loop = new UiLoop();
            loop.Start();
            var screen = new Screen(loop);
            try
            {
                loop.Invoke(() =>
                {
                    var activity = (Activity)Activator.CreateInstance(activityType);
                    screen.Activity = activity;
                    Android.App.Application.Context = activity;
                    activity.OnApplyThemeResource(new Android.Content.Res.Resources.Theme(), 0, true);
                    activity.OnCreate(null);
                    activity.OnStart();
                    Firebase.Messaging.FirebaseMessaging.Start();
                });
                loop.Invoke(screen.Refresh);
            }
            catch
            {
                screen.Dispose();
                throw;
            }
            return screen;
        }

        private static Assembly[] LoadApp(Assembly head)
        {
            var assemblies = new List<Assembly>();
            var pending = new Queue<Assembly>(new[] { head });
            while (pending.Count > 0)
            {
                var assembly = pending.Dequeue();
                if (assemblies.Contains(assembly)) continue;
                assemblies.Add(assembly);
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    try
                    {
                        pending.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception)
                    {
                        // A reference that only the compiler needed.
                    }
                }
            }
            return assemblies.Where(a => !a.GetName().Name.StartsWith("System.") && a.GetName().Name != "System" && a.GetName().Name != "netstandard").ToArray();
        }

        /// <summary>A fresh device for each start: no registrations, subscriptions, app or grants left from the last one.</summary>
        private static void ResetDevice()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(DependencyService).GetField("s_initialized", statics).SetValue(null, false);
            ((System.Collections.IList)typeof(DependencyService).GetField("DependencyTypes", statics).GetValue(null)).Clear();
            ((System.Collections.IDictionary)typeof(DependencyService).GetField("DependencyImplementations", statics).GetValue(null)).Clear();
            typeof(Registrar).GetProperty(nameof(Registrar.Registered)).SetValue(null, new Registrar<IRegisterable>());
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MessagingCenter.Instance, null);
            Xamarin.Forms.Application.ClearCurrent();
            Android.Content.Context.GrantedPermissions.Clear();
            while (Screen.Popups().Count > 0) Screen.PopPopup();
            // Android always gives the app its private files folder (SpecialFolder.Personal here).
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
        }
    }
}
