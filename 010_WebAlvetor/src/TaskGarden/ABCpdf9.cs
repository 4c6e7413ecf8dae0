/*
 * Pools instances of a target type that are used through an interface. OldPool creates a new
 * instance on each GetInstance call until it holds its size limit, then hands out the existing
 * instances in turn, and Recycle puts a fresh instance in a given instance's slot. SmartPool wraps
 * an OldPool that starts with one slot and grows it to the number of distinct threads that have
 * asked for an instance, up to a cap. SafeUtils passes marshaling and environment-variable calls
 * on to same-named helpers in another namespace.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Drawing;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Controls;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden;

namespace WebAlvetor.TaskGarden
{
	internal enum StartMethod
	{
		RunAs,

		Impersonate
	}
	/// <summary>
	/// Creates instances lazily and shares them among callers once it is full; every instance is
	/// built from the same type, start info and template.
	/// </summary>
	internal sealed class OldPool<TInterface> : IDisposable where TInterface : class
	{
		/// <summary>
		/// Each Create overload rejects sizes below one, and the new() constraint requires TTarget
		/// to have a parameterless constructor and to implement TInterface.
		/// </summary>
		public static OldPool<TInterface> Create<TTarget>(int poolSize) where TTarget : class, TInterface, new()
		{
			if (poolSize < 1)
			{
				throw new ArgumentException("Invalid pool size.");
			}
			return new OldPool<TInterface>(typeof(TTarget), new InstanceStartInfo(), null, poolSize);
		}

		public static OldPool<TInterface> Create<TTarget>(InstanceStartInfo info, int poolSize) where TTarget : class, TInterface, new()
		{
			if (poolSize < 1)
			{
				throw new ArgumentException("Invalid pool size.");
			}
			return new OldPool<TInterface>(typeof(TTarget), info, null, poolSize);
		}

		public static OldPool<TInterface> Create<TTarget>(InstanceStartInfo info, Template template, int poolSize) where TTarget : class, TInterface, new()
		{
			if (poolSize < 1)
			{
				throw new ArgumentException("Invalid pool size.");
			}
			return new OldPool<TInterface>(typeof(TTarget), info, template, poolSize);
		}

		private OldPool(Type type, InstanceStartInfo info, Template template, int poolSize)
		{
			_type = type;
			_startInfo = info;
			_poolSize = poolSize;
			_template = template;
			// When no template is given and instances run inline, the pool makes its own template
			// and records that it owns it, so Dispose releases it; a template supplied by the
			// caller is not disposed here.
			if (_template == null && info.RunIn == ThreadSetup.Inline)
			{
				_template = new Template();
				_ownsTemplate = true;
			}
			_droplets = new List<Instance<TInterface>>(poolSize);
		}

		/// <summary>
		/// The limit can only grow; existing instances stay, and later GetInstance calls create new
		/// ones until the count reaches the new size.
		/// </summary>
		public void Expand(int poolSize)
		{
			if (poolSize < _poolSize)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Specified pool size ({0}) cannot be smaller than current pool size ({1}).", new object[]
				{
					poolSize,
					_poolSize
				}));
			}
			_poolSize = poolSize;
		}

		private Instance<TInterface> MakeDroplet()
		{
			return new Instance<TInterface>(_type, _startInfo, _template);
		}

		public Instance<TInterface> GetInstance()
		{
			Instance<TInterface> instance;
			lock (this)
			{
				// While below the limit, every call gets a brand-new instance that is added to the
				// list.
				if (_droplets.Count < _poolSize)
				{
					instance = MakeDroplet();
					_droplets.Add(instance);
					return instance;
				}
			}
			// Once the pool is full, a shared counter picks slots in turn: with three instances,
			// counter values 4, 5 and 6 give slots 1, 2 and 0.
			int num = Interlocked.Increment(ref _nextIndex);
			lock (this)
			{
				instance = _droplets[num % _droplets.Count];
			}
			return instance;
		}

		public void Recycle(Instance<TInterface> target)
		{
			lock (this)
			{
				// Matches by reference rather than by equality, and a null target counts as not
				// found.
				int num = (target == null) ? -1 : _droplets.FindIndex(new Predicate<Instance<TInterface>>(target.ReferenceEquals));
				if (num == -1)
				{
					throw new ArgumentException("Object is not managed by the Pool.");
				}
				// The fresh instance takes the old one's slot, so the count and the round-robin
				// order stay the same.
				_droplets[num] = new Instance<TInterface>(_type, _startInfo, _template);
			}
		}

		public bool Contains(Instance<TInterface> instance)
		{
			return instance != null && _droplets.FindIndex(new Predicate<Instance<TInterface>>(instance.ReferenceEquals)) != -1;
		}

		public int Size
		{
			get
			{
				return _poolSize;
			}
		}

		public void Dispose()
		{
			// Each instance is disposed through IDisposable before the owned template.
			foreach (IDisposable current in _droplets)
			{
				current.Dispose();
			}
			if (_ownsTemplate && _template != null)
			{
				_template.Dispose();
			}
		}

		private List<Instance<TInterface>> _droplets;

		/// <summary>
		/// Round-robin counter, changed only by Interlocked.Increment.
		/// </summary>
		private int _nextIndex;

		private InstanceStartInfo _startInfo;

		private Type _type;

		private Template _template;

		private bool _ownsTemplate;

		private int _poolSize;
	}
}

namespace WebAlvetor.TaskGarden.Core
{
	/// <summary>
	/// Each method passes its arguments unchanged to the same-named method of SafeUtils in another
	/// namespace and returns that method's result.
	/// </summary>
	internal static class SafeUtils
	{
		public static IntPtr Marshal_AllocHGlobal(int size)
		{
			return WebAlvetor.ABCpdf9.Internal.SafeUtils.Marshal_AllocHGlobal(size);
		}
		public static void Marshal_FreeHGlobal(IntPtr h)
		{
			WebAlvetor.ABCpdf9.Internal.SafeUtils.Marshal_FreeHGlobal(h);
		}
		public static void Marshal_StructureToPtr(Object structure, IntPtr p, bool deleteOld)
		{
			WebAlvetor.ABCpdf9.Internal.SafeUtils.Marshal_StructureToPtr(structure, p, deleteOld);
		}
		public static void Marshal_Copy(byte[] source, int index, IntPtr dest, int length)
		{
			WebAlvetor.ABCpdf9.Internal.SafeUtils.Marshal_Copy(source, index, dest, length);
		}
		public static string GetEnvironmentVariable(string envVar)
		{
			return WebAlvetor.ABCpdf9.Internal.SafeUtils.GetEnvironmentVariable(envVar);
		}
		public static string ExpandEnvironmentVariables(string envVar, string s)
		{
			return WebAlvetor.ABCpdf9.Internal.SafeUtils.ExpandEnvironmentVariables(envVar, s);
		}
	}
}

namespace WebAlvetor.ABCpdf9.Internal
{
	internal sealed class SmartPool<TInterface> : IDisposable where TInterface : class
	{
		public SmartPool()
		{
			this._threadHistory = new Dictionary<int, bool>();
			this._sync = new object();
		}
		public static SmartPool<TInterface> Create<TTarget>(int sizeLimit, InstanceStartInfo info, Template wp) where TTarget : class, TInterface, new()
		{
			if (sizeLimit < 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid pool size ({0})", new object[]
				{
					sizeLimit
				}));
			}
			// The inner pool starts with one slot and grows on demand in GetInstance.
			return new SmartPool<TInterface>
			{
				_pool = OldPool<TInterface>.Create<TTarget>(info, wp, 1),
				_sizeLimit = sizeLimit
			};
		}
		public Instance<TInterface> GetInstance()
		{
			object sync;
			Monitor.Enter(sync = this._sync);
			try
			{
				// Repeat calls from the same thread overwrite its entry, so Count is the number of
				// distinct threads seen.
				this._threadHistory[Thread.CurrentThread.ManagedThreadId] = true;
				// With a limit of 4, new threads raise the size to 2, 3 and then 4; a fifth thread
				// calls Expand with 4 again, which is allowed because the size does not shrink.
				if (this._threadHistory.Count > this._pool.Size)
				{
					this._pool.Expand(Math.Min(this._sizeLimit, this._threadHistory.Count));
				}
			}
			finally
			{
				Monitor.Exit(sync);
			}
			// Called outside this lock because OldPool does its own locking.
			return this._pool.GetInstance();
		}
		public bool Contains(Instance<TInterface> target)
		{
			return this._pool.Contains(target);
		}
		public void Recycle(Instance<TInterface> target)
		{
			this._pool.Recycle(target);
		}
		public void Dispose()
		{
			this._pool.Dispose();
		}

		private OldPool<TInterface> _pool;

		private int _sizeLimit;

		private Dictionary<int, bool> _threadHistory;

		private object _sync;
	}
}
