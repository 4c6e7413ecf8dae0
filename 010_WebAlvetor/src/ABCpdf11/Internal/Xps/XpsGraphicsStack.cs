/*
 * Mirrors PDF graphics state saving and restoring for XPS output, using stacks of clip canvases,
 * fill and stroke brushes and font names. Save opens a level by pushing a zero counter onto each
 * position stack. Each NewClip, NewFillBrush or NewStrokeBrush increments the top counter, and
 * Restore pops exactly that many entries, so Save and Restore must be paired. Each new clip canvas
 * is nested inside the current one, making the bottom canvas the root of the page's element tree,
 * which FinalRestore returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Collections;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Operations;
using BR = WebAlvetor.ABCpdf11.Internal.Xps.Markup.BinaryResources;
using ST = System.Text;
using CG = System.Security.Cryptography;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal.Xps
{
	internal sealed class XpsGraphicsStack
	{
		private Stack<Markup.Canvas>	_clipStack = new Stack<Markup.Canvas>();
		/// <summary>
		/// One counter per open Save level, holding how many clips that level pushed; the fill and
		/// stroke counters below work the same way.
		/// </summary>
		private Stack<int>				_clipStackPositions = new Stack<int>();

		// solid fill
		private Stack<Markup.SolidColorBrush> _fillStack = new Stack<Markup.SolidColorBrush>();
		private Stack<int> _fillStackPositions = new Stack<int>();

		// solid stroke
		private Stack<Markup.SolidColorBrush> _strokeStack = new Stack<Markup.SolidColorBrush>();
		private Stack<int> _strokeStackPositions = new Stack<int>();

		// font
		private Stack<string> _fontNameStack = new Stack<string>();

		// xps produced at the end of a pdf page
		private bool		_finished;

		/// <summary>
		/// Restores the top level, then pops every remaining clip, so final ends as the bottom,
		/// outermost canvas. _finished makes Restore return null without popping until the next
		/// Save.
		/// </summary>
		public Markup.Canvas FinalRestore()
		{
			Markup.Canvas final = Restore();
			_finished = true;
			while (_clipStack.Count > 0)
			{
				final = _clipStack.Pop();
			}
			_fillStack.Clear();
			_clipStackPositions.Clear();
			_fillStackPositions.Clear();
			_strokeStackPositions.Clear();
			_fontNameStack.Clear();
			return final;
		}

		public void Save()
		{
			_finished = false;
			_clipStackPositions.Push(0);
			_fillStackPositions.Push(0);
			_strokeStackPositions.Push(0);
			if (_fontNameStack.Count > 0)
			{
				// A new level inherits the current font name; the FontName setter replaces only
				// the top entry, so Restore brings back the previous level's font.
				_fontNameStack.Push(_fontNameStack.Peek());
			}
			else
			{
				_fontNameStack.Push(null);
			}
		}

 		public Markup.Canvas Restore()
		{
			if (_finished)
			{
				return null;
			}
			int count = _fillStackPositions.Pop();
			for (; count > 0; count--)
			{
				_fillStack.Pop();
			}
			count = _strokeStackPositions.Pop();
			for (; count > 0; count--)
			{
				_strokeStack.Pop();
			}
			Markup.Canvas final = null;
			count = _clipStackPositions.Pop();
			for (; count > 0; count--)
			{
				final = _clipStack.Pop();
			}
			_fontNameStack.Pop();
			// Returns the outermost canvas only when this Restore emptied the clip stack: Save,
			// NewClip(A), Restore yields A, but with an outer clip still open it yields null.
			return (_clipStack.Count > 0 ? null : final);
		}

		public Markup.Canvas Clip	{ get { return (_clipStack.Count <= 0 ? null : _clipStack.Peek()); } }
		public void	NewClip(Markup.Canvas clip)
		{
			if (_clipStackPositions.Count > 0)
			{
                // The new clip becomes a child of the current clip, so the element tree follows
                // the save and clip nesting.
                if (_clipStack.Count > 0) _clipStack.Peek().Elements.Add(clip);
				_clipStack.Push(clip);
				int count = _clipStackPositions.Pop();
				_clipStackPositions.Push(++count);
			}
			else
			{
				throw new InvalidOperationException("Received new clip but no stack prepared.");
			}
		}

		/// <summary>
		/// Falls back to black when no fill is set, building a new brush on each such read.
		/// </summary>
		public Markup.SolidColorBrush Fill		{ get { return (_fillStack.Count <= 0 ? new Markup.SolidColorBrush(System.Drawing.Color.Black) : _fillStack.Peek()); } }
		public void	NewFillBrush(Markup.SolidColorBrush color)
		{
			if (_fillStackPositions.Count > 0)
			{
				_fillStack.Push(color);
				int count = _fillStackPositions.Pop();
				_fillStackPositions.Push(++count);
			}
			else
			{
				throw new InvalidOperationException("Received new fill color but no stack prepared.");
			}
		}

		public Markup.SolidColorBrush Stroke	{ get { return (_strokeStack.Count <= 0 ? new Markup.SolidColorBrush(System.Drawing.Color.Black) : _strokeStack.Peek()); } }
		public void	NewStrokeBrush(Markup.SolidColorBrush color)
		{
			if (_strokeStackPositions.Count > 0)
			{
				_strokeStack.Push(color);
				int count = _strokeStackPositions.Pop();
				_strokeStackPositions.Push(++count);
			}
			else
			{
				throw new InvalidOperationException("Received new fill color but no stack prepared.");
			}
		}

		public string FontName
		{
			get
			{
				return (_fontNameStack.Count <= 0 ? null : _fontNameStack.Peek());
			}
			// On an empty stack the value becomes the first entry; otherwise it replaces the
			// current level's name.
			set
			{
				if (_fontNameStack.Count > 0)
				{
					_fontNameStack.Pop();
				}
				_fontNameStack.Push(value);
			}
		}
	}
}
