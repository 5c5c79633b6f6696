// Stand-in for the IoC library (strange): commands and the command binder. Binding a signal to a
// command makes every dispatch of that signal build a new command through the injection binder,
// with the dispatch's arguments injected by their types, and run it.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
	public interface ICommand
	{
		void Execute();
	}

	public interface ICommandBinding
	{
		ICommandBinding To<T>() where T : ICommand;
		ICommandBinding Once();
	}

	public interface ICommandBinder
	{
		ICommandBinding Bind<T>() where T : BaseSignal;
		ICommandBinding SafeBind<T>() where T : BaseSignal;
		void Unbind<T>() where T : BaseSignal;
	}
}

namespace strange.extensions.command.impl
{
	public abstract class Command : ICommand
	{
		public abstract void Execute();
	}

	public class CommandBinding : ICommandBinding
	{
		internal readonly List<Type> commands = new List<Type>();
		internal bool once;

		public ICommandBinding To<T>() where T : ICommand
		{
			commands.Add(typeof(T));
			return this;
		}

		public ICommandBinding Once()
		{
			once = true;
			return this;
		}
	}

	public class CommandBinder : ICommandBinder
	{
		readonly InjectionBinder _injectionBinder;
		readonly Dictionary<Type, (BaseSignal signal, CommandBinding binding, Action<object[]> listener)> _bindings =
			new Dictionary<Type, (BaseSignal, CommandBinding, Action<object[]>)>();

		public CommandBinder(IInjectionBinder injectionBinder)
		{
			_injectionBinder = (InjectionBinder)injectionBinder;
		}

		/// <summary>Binds a signal to commands; the signal is made an injectable singleton if it isn't one yet.</summary>
		public ICommandBinding Bind<T>() where T : BaseSignal
		{
			if (_bindings.ContainsKey(typeof(T)))
				throw new InjectionException("Command binding conflict: " + typeof(T) + " is already bound");
			if (_injectionBinder.GetBinding<T>() == null)
				_injectionBinder.Bind<T>().ToSingleton();
			var signal = _injectionBinder.GetInstance<T>();
			var binding = new CommandBinding();
			Action<object[]> listener = args => Run(typeof(T), signal, binding, args);
			signal.CommandListener += listener;
			_bindings[typeof(T)] = (signal, binding, listener);
			return binding;
		}

		/// <summary>Like Bind, but an existing binding of the signal is kept and added to.</summary>
		public ICommandBinding SafeBind<T>() where T : BaseSignal
		{
			return _bindings.TryGetValue(typeof(T), out var existing) ? existing.binding : Bind<T>();
		}

		public void Unbind<T>() where T : BaseSignal
		{
			if (_bindings.TryGetValue(typeof(T), out var existing))
			{
				existing.signal.CommandListener -= existing.listener;
				_bindings.Remove(typeof(T));
			}
		}

		void Run(Type signalType, BaseSignal signal, CommandBinding binding, object[] args)
		{
			if (binding.once)
			{
				signal.CommandListener -= _bindings[signalType].listener;
				_bindings.Remove(signalType);
			}
			var types = signal.GetTypes();
			var values = new Dictionary<Type, object>();
			for (int i = 0; i < types.Count && i < args.Length; i++)
				values[types[i]] = args[i];
			foreach (var commandType in binding.commands.ToList())
			{
				var command = _injectionBinder.WithValues(values, () => (ICommand)_injectionBinder.Create(commandType));
				command.Execute();
			}
		}
	}
}
