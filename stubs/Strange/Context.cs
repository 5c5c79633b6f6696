// Stand-in for the IoC library (strange): contexts, the context view and the views that register with
// them. A view is injected by the context of the nearest ContextView above it, else by the first
// context created; bindings marked CrossContext are shared by every context until the first one goes.
using System;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
	public interface IContext
	{
		object contextView { get; }
		void AddView(object view);
		void RemoveView(object view);
		void OnRemove();
	}
}

namespace strange.extensions.context.impl
{
	public class Context : IContext
	{
		public static IContext firstContext;

		public Context(object view)
		{
			if (firstContext == null) firstContext = this;
			contextView = view;
		}

		public object contextView { get; protected set; }

		public virtual void AddView(object view) { }

		public virtual void RemoveView(object view) { }

		public virtual void OnRemove()
		{
			if (firstContext == this) firstContext = null;
		}
	}

	public class CrossContext : Context
	{
		static InjectionBinder _crossContextBinder;

		public CrossContext(object view) : base(view)
		{
			if (firstContext == this) _crossContextBinder = new InjectionBinder();
			injectionBinder = new InjectionBinder { CrossContextBinder = _crossContextBinder };
		}

		public IInjectionBinder injectionBinder { get; set; }

		public override void AddView(object view) { injectionBinder.InjectInto(view); }

		public override void OnRemove()
		{
			if (firstContext == this) _crossContextBinder = null;
			base.OnRemove();
		}
	}

	public class MVCSContext : CrossContext
	{
		public MVCSContext(MonoBehaviour view) : base(view)
		{
			commandBinder = new CommandBinder(injectionBinder);
		}

		public ICommandBinder commandBinder { get; set; }
	}

	/// <summary>The scene object that holds a context; removing it removes the context.</summary>
	public class ContextView : MonoBehaviour
	{
		public IContext context { get; set; }

		protected virtual void OnDestroy()
		{
			if (context != null) context.OnRemove();
			context = null;
		}
	}
}

namespace strange.extensions.mediation.impl
{
	public class MediationException : Exception
	{
		public MediationException(string message) : base(message) { }
	}

	/// <summary>A script that registers with its context on Awake (or Start), which injects it.</summary>
	public class View : MonoBehaviour
	{
		public bool registeredWithContext { get; set; }

		protected virtual void Awake()
		{
			if (!registeredWithContext) BubbleToContext(true);
		}

		protected virtual void Start()
		{
			if (!registeredWithContext) BubbleToContext(true);
		}

		protected virtual void OnDestroy()
		{
			if (registeredWithContext) BubbleToContext(false);
		}

		void BubbleToContext(bool add)
		{
			IContext context = null;
			for (var t = transform; t != null && context == null; t = t.parent)
			{
				var contextView = t.GetComponent<ContextView>();
				if (contextView != null) context = contextView.context;
			}
			context = context ?? Context.firstContext;
			if (context == null)
			{
				if (add) throw new MediationException(GetType().Name + " found no context to register with");
				return;
			}
			registeredWithContext = add;
			if (add) context.AddView(this);
			else context.RemoveView(this);
		}
	}
}
