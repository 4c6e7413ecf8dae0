/*
 * Collects CSS rules for an SVG document from two sources: an xml-stylesheet processing
 * instruction that names an external file, or the text and CDATA inside a style element. ParseCSS
 * splits the text into CSSBlock selector/style pairs and appends them in the order read.
 * FindAttribute then scans the blocks from newest to oldest and returns the first value for the
 * requested attribute.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WebAlvetor.ABCpdf7.SVG;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG
{
	internal class CSSBlock
	{
		protected string mSelector;
		public string Selector
		{
			get { return mSelector; }
		}
		protected CSSStyleAttribute mStyle;
		public CSSStyleAttribute Style
		{
			get { return mStyle; }
		}

		public CSSBlock(string selector,CSSStyleAttribute style)
		{
			mSelector=selector;
			mStyle=style;
		}
	}

	internal class CSSClassCollection
	{
		protected List<CSSBlock> mCSSBlocks=new List<CSSBlock>();


		public CSSClassCollection()
		{ }

		/// <summary>
		/// From data such as `type="text/css" href="a.css"`, the scan skips past "href", then
		/// whitespace and '=', and expects a quote; the text up to the matching quote becomes the
		/// file name.
		/// </summary>
		public void AddClasses(XmlReader xmlReader,string svgFileName)
		{
			if (xmlReader.NodeType==XmlNodeType.ProcessingInstruction &&
				xmlReader.Name=="xml-stylesheet")
			{
				string value=xmlReader.Value;
				int index=value.IndexOf("href");
				if (index>=0)
				{
					index+=4;
					while (index<value.Length)
					{
						if (!Char.IsWhiteSpace(value,index))
						{
							if (value[index]!='=')
							{
								break;
							}
						}
						index++;
					}
					if (value[index]=='\"' || value[index]=='\'')
					{
						int endQuote=value.IndexOf(value[index],index+1,value.Length-index-1);
						if (endQuote>0)
						{
							string fileName=value.Substring(index+1,endQuote-index-1);
							// A name that is not found as given is retried relative to the SVG
							// file's directory; if it is still missing, the instruction is
							// ignored.
							if (!SVGUtils.FileExists(fileName))
							{
								FileInfo svgFile=new FileInfo(svgFileName);
								fileName=svgFile.DirectoryName + "/" + fileName;
								if (!SVGUtils.FileExists(fileName))
								{
									return;
								}
							}
							StreamReader reader=new StreamReader(fileName);
							string cssString=reader.ReadToEnd();
							ParseCSS(cssString);
						}
					}
				}
			}
		}

		/// <summary>
		/// Consumes nodes up to the closing style tag, parsing each text or CDATA node separately,
		/// so a rule split across two nodes is not joined.
		/// </summary>
		public void AddClasses(XmlReader xmlReader)
		{
			while (xmlReader.Read())
			{
				if (xmlReader.LocalName=="style" && 
					xmlReader.NodeType==XmlNodeType.EndElement)
				{
					break;
				}
				if (xmlReader.NodeType==XmlNodeType.CDATA || 
					xmlReader.NodeType==XmlNodeType.Text)
				{
					ParseCSS(xmlReader.Value);
				}
			}
		}

		protected void ParseCSS(string cssString)
		{

			// Comments are stripped first, so braces inside them cannot break the split below.
			Regex comments=new Regex(@"/\*.*?\*/",RegexOptions.Singleline);	// remove comments
			cssString=comments.Replace(cssString,"");
			Regex importStatements=new Regex("@import\\s*\".*\"\\s*;");	// remove import statements
			cssString=importStatements.Replace(cssString,"");
			Regex mediaStatements=new Regex("@media\\s*{.*}");	// remove media statements
			cssString=mediaStatements.Replace(cssString,"");

			// A block is kept only if it holds exactly one '{', so "rect{fill:red}" gives selector
			// "rect" and style "fill:red"; nested or selectorless pieces are dropped.
			string[] classStrings=cssString.Split("}".ToCharArray());
			foreach (string classString in classStrings)
			{
				string currString=classString.Trim();
				string[] selectorAndStyle=currString.Split("{".ToCharArray());
				if (selectorAndStyle.Length==2)
				{
					string selector=selectorAndStyle[0].Trim();
					string style=selectorAndStyle[1].Trim();
					CSSBlock block=new CSSBlock(selector,new CSSStyleAttribute(style));
					mCSSBlocks.Add(block);
				}
			}
		}

		/// <summary>
		/// A block matches when its selector equals the element type, or ".c", "*.c" or "type.c"
		/// for any space-separated class c; other selector forms never match. Returns null when no
		/// matching block defines the attribute.
		/// </summary>
		public string FindAttribute(string elementType,string classes,string attributeName)
		{
			string[] names=null;
			if (classes!=null)
			{
				names=classes.Split(" ".ToCharArray());
			}
			// back up through the blocks - most recently read wins
			for (int i=mCSSBlocks.Count-1; i>=0; i--)
			{
				bool foundMatch=false;
				CSSBlock block=(CSSBlock)mCSSBlocks[i];
				if (block.Selector==elementType)
				{
					foundMatch=true;
				}
				if (names!=null)
				{
					for (int j=0; j<names.Length; j++)
					{
						if (block.Selector=="."+names[j] || 
							block.Selector=="*."+names[j] || 
							block.Selector==elementType+"."+names[j])
						{
							foundMatch=true;
						}
					}
				}
				if (foundMatch)
				{
					string retStr=block.Style.GetAttribute(attributeName);
					if (retStr!=null)
					{
						return retStr;
					}
				}
			}
			return null;
		}
	}


}
