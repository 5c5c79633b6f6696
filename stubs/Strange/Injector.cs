// Stand-in for the IoC library (strange): the injection binder and its bindings. It really builds,
// injects and caches instances: constructor and [Inject] property injection, [PostConstruct],
// singletons, values, names and the bindings shared by every context (CrossContext).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;

namespace strange.extensions.injector.api
{
	public class InjectionException : Exception
	{
		/// <summary>
		/// Here the exception carries only a message; strange's InjectionException also takes an
		/// InjectionExceptionType that names the kind of failure.
		/// </summary>
		public InjectionException(string message) : base(message) { }
	}

	public interface IInjectionBinding
	{
		Type key { get; }
		object name { get; }
		IInjectionBinding To<T>();
		IInjectionBinding To(Type type);
		IInjectionBinding ToSingleton();
		IInjectionBinding ToValue(object value);
		IInjectionBinding ToName(object name);
		IInjectionBinding CrossContext();
	}

	public interface IInjectionBinder
	{
		IInjectionBinder CrossContextBinder { get; set; }
		IInjectionBinding Bind<T>();
		IInjectionBinding Bind(Type key);
		IInjectionBinding ReBind<T>();
		void Unbind<T>();
		void Unbind<T>(object name);
		IInjectionBinding GetBinding<T>();
		IInjectionBinding GetBinding(Type key, object name = null);
		T GetInstance<T>();
		T GetInstance<T>(object name);
		object GetInstance(Type key, object name = null);
		object InjectInto(object target);
	}
}

namespace strange.extensions.injector.impl
{
	public class InjectionBinding : IInjectionBinding
	{
		readonly InjectionBinder _binder;
		internal Type concrete;
		internal object value;
		internal bool isSingleton;
		internal bool isCrossContext;
		internal bool injected;

		internal InjectionBinding(InjectionBinder binder, Type key)
		{
			_binder = binder;
			this.key = key;
			concrete = key;
		}

		public Type key { get; private set; }
		public object name { get; internal set; }

		public IInjectionBinding To<T>() { return To(typeof(T)); }

		public IInjectionBinding To(Type type)
		{
			if (!key.IsAssignableFrom(type))
				throw new InjectionException(type + " can't be bound to " + key);
			concrete = type;
			return this;
		}

		public IInjectionBinding ToSingleton() { isSingleton = true; return this; }

		public IInjectionBinding ToValue(object v)
		{
			if (v != null && !key.IsInstanceOfType(v))
				throw new InjectionException(v.GetType() + " is not a " + key);
			value = v;
			isSingleton = true;
			return this;
		}

		public IInjectionBinding ToName(object newName)
		{
			_binder.Rename(this, newName);
			return this;
		}

		public IInjectionBinding CrossContext()
		{
			_binder.MoveToCrossContext(this);
			return this;
		}
	}

	public class InjectionBinder : IInjectionBinder
	{
		readonly Dictionary<(Type, object), InjectionBinding> _bindings = new Dictionary<(Type, object), InjectionBinding>();
		// Values handed to one command by its signal, consulted before the bindings while it is built.
		readonly Stack<Dictionary<Type, object>> _transient = new Stack<Dictionary<Type, object>>();

		public IInjectionBinder CrossContextBinder { get; set; }

		public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }

		public IInjectionBinding Bind(Type key)
		{
			var binding = new InjectionBinding(this, key);
			Add(binding);
			return binding;
		}

		public IInjectionBinding ReBind<T>()
		{
			Unbind<T>();
			var cross = CrossContextBinder as InjectionBinder;
			if (cross != null && cross != this) cross.Unbind<T>();
			return Bind<T>();
		}

		public void Unbind<T>() { Unbind<T>(null); }

		public void Unbind<T>(object name) { _bindings.Remove((typeof(T), name)); }

		public IInjectionBinding GetBinding<T>() { return GetBinding(typeof(T)); }

		public IInjectionBinding GetBinding(Type key, object name = null)
		{
			InjectionBinding binding;
			if (_bindings.TryGetValue((key, name), out binding)) return binding;
			var cross = CrossContextBinder as InjectionBinder;
			return cross != null && cross != this ? cross.GetBinding(key, name) : null;
		}

		public T GetInstance<T>() { return (T)GetInstance(typeof(T)); }

		public T GetInstance<T>(object name) { return (T)GetInstance(typeof(T), name); }

		public object GetInstance(Type key, object name = null)
		{
			if (name == null)
				foreach (var values in _transient)
					if (values.TryGetValue(key, out var v)) return v;
			var binding = GetBinding(key, name) as InjectionBinding;
			if (binding == null)
				throw new InjectionException("No binding for " + key + (name != null ? " named " + name : ""));
			if (binding.value != null)
			{
				if (!binding.injected)
				{
					binding.injected = true;
					InjectInto(binding.value);
				}
				return binding.value;
			}
			var instance = Create(binding.concrete, binding.isSingleton ? binding : null);
			return instance;
		}

		/// <summary>Fills the [Inject] properties of an existing object, then runs its [PostConstruct]s.</summary>
		public object InjectInto(object target)
		{
			var type = target.GetType();
			foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				var inject = prop.GetCustomAttribute<InjectAttribute>(true);
				if (inject == null || !prop.CanWrite) continue;
				prop.SetValue(target, GetInstance(prop.PropertyType, inject.name));
			}
			// Several [PostConstruct] methods run here in whatever order reflection returns them;
			// strange orders them by a priority argument, which this stub's attribute lacks.
			foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				if (method.GetCustomAttribute<PostConstructAttribute>(true) != null && method.GetParameters().Length == 0)
					method.Invoke(target, null);
			return target;
		}

		/// <summary>Builds an instance of a concrete type through its shortest constructor and injects it.</summary>
		internal object Create(Type concrete, InjectionBinding singleton = null)
		{
			if (concrete.IsAbstract || concrete.IsInterface)
				throw new InjectionException("No concrete type bound for " + concrete);
			// This stub always uses the constructor with the fewest parameters; strange does the
			// same by default but prefers a constructor marked [Construct], which this stub has no
			// attribute for.
			var ctor = concrete.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			object instance = ctor == null
				? Activator.CreateInstance(concrete)
				: ctor.Invoke(ctor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray());
			if (singleton != null)
			{
				// Kept before injection, so two singletons that inject each other both resolve.
				singleton.value = instance;
				singleton.injected = true;
			}
			return InjectInto(instance);
		}

		internal T WithValues<T>(Dictionary<Type, object> values, Func<T> build)
		{
			_transient.Push(values);
			try { return build(); }
			finally { _transient.Pop(); }
		}

		internal void Add(InjectionBinding binding)
		{
			var key = (binding.key, binding.name);
			if (_bindings.ContainsKey(key))
				throw new InjectionException("Binding conflict: " + binding.key + (binding.name != null ? " named " + binding.name : "") + " is already bound");
			_bindings[key] = binding;
		}

		internal void Rename(InjectionBinding binding, object newName)
		{
			var owner = Owner(binding);
			owner._bindings.Remove((binding.key, binding.name));
			binding.name = newName;
			owner.Add(binding);
		}

		internal void MoveToCrossContext(InjectionBinding binding)
		{
			var cross = CrossContextBinder as InjectionBinder;
			if (binding.isCrossContext || cross == null || cross == this) return;
			_bindings.Remove((binding.key, binding.name));
			binding.isCrossContext = true;
			cross.Add(binding);
		}

		InjectionBinder Owner(InjectionBinding binding)
		{
			return binding.isCrossContext ? (InjectionBinder)CrossContextBinder : this;
		}
	}
}
