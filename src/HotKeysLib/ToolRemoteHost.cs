using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;

namespace HotKeysLib
{
	/// <summary>
	/// Runs the tool.dll of a tool folder in an AppDomain of its own and passes the ITool calls
	/// to it. Stop unloads the domain, so tool.dll can be compiled again; the next Start loads the
	/// new one. An exception of the tool's code arrives as the InnerException of a
	/// TargetInvocationException.
	/// </summary>
	public class ToolRemoteHost : ITool
	{
		private string path;
		private AppDomain domain;
		private Loader loader;

		public ToolRemoteHost(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Starts afresh: a new domain that loads tool.dll and creates the tool's ITool class. What
		/// the tool writes to the console goes to this domain's Console.Out.
		/// </summary>
		public void Start()
		{
			Stop();
			AppDomainSetup setup = new AppDomainSetup();
			// HotKeysLib and the program's assemblies are found in the program's folder; the tool
			// folder's assemblies are found by the loader.
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			domain = AppDomain.CreateDomain("Tool " + path, null, setup);
			try
			{
				loader = (Loader)domain.CreateInstanceAndUnwrap(typeof(Loader).Assembly.FullName, typeof(Loader).FullName);
				loader.Load(path, Console.Out);
			}
			catch
			{
				Stop();
				throw;
			}
		}

		/// <summary>
		/// Unloads the tool's domain; nothing happens when it is not started.
		/// </summary>
		public void Stop()
		{
			loader = null;
			if(domain != null)
			{
				AppDomain unloaded = domain;
				domain = null;
				AppDomain.Unload(unloaded);
			}
		}

		public void ShowActionConfigDialog(string actionId, string caller)
		{
			loader.Call("ShowActionConfigDialog", actionId, caller);
		}

		public void InitializeAction(string actionId, string caller)
		{
			loader.Call("InitializeAction", actionId, caller);
		}

		public void InvokeAction(string actionId, string caller)
		{
			loader.Call("InvokeAction", actionId, caller);
		}

		public void CloseAction(string actionId)
		{
			loader.Call("CloseAction", actionId);
		}

		/// <summary>
		/// Lives in the tool's domain and holds the tool there.
		/// </summary>
		private class Loader : MarshalByRefObject
		{
			private string path;
			private object tool;

			public void Load(string path, TextWriter output)
			{
				this.path = path;
				// The caller's writer stays reachable as long as this domain lives.
				new ClientSponsor().Register(output);
				Console.SetOut(output);
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(resolve);
				// Loaded from its bytes, so tool.dll stays free to be written again.
				Assembly assembly = Assembly.Load(File.ReadAllBytes(Path.Combine(path, "tool.dll")));
				foreach(Type type in assembly.GetTypes())
				{
					if(!type.IsAbstract && typeof(ITool).IsAssignableFrom(type))
					{
						tool = Activator.CreateInstance(type);
						return;
					}
				}
				throw new TypeLoadException("tool.dll of " + path + " holds no class that implements ITool.");
			}

			/// <summary>
			/// Calls the ITool method through reflection, so the tool's exception arrives wrapped.
			/// </summary>
			public void Call(string method, params string[] arguments)
			{
				try
				{
					typeof(ITool).GetMethod(method).Invoke(tool, arguments);
				}
				catch(TargetInvocationException e)
				{
					// The caller's domain cannot load the types of the assemblies loaded here from
					// their bytes (Mono even fails to unload the domain after trying), so such an
					// exception crosses as an Exception with the same class name, message and stack
					// trace.
					if(e.InnerException.GetType().Assembly.Location != "")
						throw;
					SerializationInfo info = new SerializationInfo(typeof(Exception), new FormatterConverter());
					StreamingContext context = new StreamingContext(StreamingContextStates.CrossAppDomain);
					e.InnerException.GetObjectData(info, context);
					ConstructorInfo constructor = typeof(Exception).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic,
						null, new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
					throw new TargetInvocationException((Exception)constructor.Invoke(new object[] { info, context }));
				}
			}

			/// <summary>
			/// Finds the assemblies of the tool folder, which the Tool Builder compiles the tool
			/// against.
			/// </summary>
			private Assembly resolve(object sender, ResolveEventArgs args)
			{
				string file = Path.Combine(path, new AssemblyName(args.Name).Name + ".dll");
				return File.Exists(file) ? Assembly.Load(File.ReadAllBytes(file)) : null;
			}

			public override object InitializeLifetimeService()
			{
				return null;
			}
		}
	}
}
