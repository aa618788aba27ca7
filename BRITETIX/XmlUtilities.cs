/*
 * Finds XML nodes by a separator-delimited path of child names, and reads attributes as integers,
 * numbers, strings or booleans. Every path lookup goes through AddXmlNodesWithPath, which walks
 * the tree one path segment per level and appends matches to a caller's list; the Find and Exists
 * overloads only choose the separator and the match limit. Each attribute reader has a
 * TryParse-style form that reports success and a Def form that falls back to a default when that
 * form fails.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace BRITETIX {
	public static class XmlUtilities {
		
		/// <summary>
		/// Separator used by the overloads that take no separator argument, so "a/b" means child
		/// elements "a" then "b".
		/// </summary>
		public static char DefaultItemSeparator { get { return '/'; } }
		
		
		// After the call DestinationList will contain the list of matching nodes.
		public static void AddXmlNodesWithPath(XmlNode ParentNodeOrDocument ,
		                                       char PathItemSeparator,
		                                       string NodePath,
		                                       int MaxNumberOfItemsAllowedInList,
		                                       List<XmlNode> DestinationList)
		{
		
			string FirstPart, RestOfPath;
			int SeparatorPosition;
			XmlNodeList ChildNodes;
			XmlNode aNode;
			bool AStopValueOrListIsProvided = (MaxNumberOfItemsAllowedInList > 0);
			
			// It is too late already.
			if ((AStopValueOrListIsProvided) && (DestinationList.Count >= MaxNumberOfItemsAllowedInList)) { return; }
			
			
			// Appending a trailing separator makes IndexOf always succeed. For example "a/b"
			// becomes "a/b/", giving FirstPart "a" and RestOfPath "b/"; the recursive call then
			// gets FirstPart "b" and RestOfPath "", which marks the last segment.
			if (!NodePath.EndsWith(PathItemSeparator.ToString())) { NodePath += PathItemSeparator.ToString(); }
			
			SeparatorPosition = NodePath.IndexOf(PathItemSeparator);
			// A leading or doubled separator gives an empty FirstPart, and since an element name
			// is never empty, no element can match that segment.
			FirstPart = NodePath.Substring(0, SeparatorPosition);
			RestOfPath = NodePath.Substring(SeparatorPosition + 1);
			
			ChildNodes = ParentNodeOrDocument.ChildNodes;
			
			for(int cnt = 0; cnt <= (ChildNodes.Count - 1); cnt++)
			{
				aNode = ChildNodes[cnt];
				if (aNode.Name == FirstPart)
				{
					
					// An empty RestOfPath means this node ends the full path, so it is a result
					// rather than a parent to descend into.
					if (RestOfPath == "")
					{
						if ((AStopValueOrListIsProvided == false) || (DestinationList.Count < MaxNumberOfItemsAllowedInList)) 
							{ DestinationList.Add(aNode); }
						
						
						// Stop as soon as the limit is reached. After a recursive call fills the
						// list, the loop goes on, but every further call returns at once through
						// the check at the top.
						if (AStopValueOrListIsProvided && (DestinationList.Count >= MaxNumberOfItemsAllowedInList)) { return; }
						
					}
					else
					{
						AddXmlNodesWithPath(aNode, PathItemSeparator, RestOfPath, MaxNumberOfItemsAllowedInList, DestinationList);
					}
				}
			}
		}
		
		public static List<XmlNode> FindXmlNodesByPath(
		                                               XmlNode ParentNodeOrDocument,
		                                               char PathItemSeparator,
		                                               string NodePath,
		                                               int MaxItemsToReturn)
		{
			List<XmlNode> Result = new List<XmlNode>();
			AddXmlNodesWithPath(ParentNodeOrDocument, PathItemSeparator, NodePath, MaxItemsToReturn, Result);
			return Result;
		}
		
		public static List<XmlNode> FindXmlNodesByPath(
		                                               XmlNode ParentNodeOrDocument,
		                                               char PathItemSeparator,
		                                               string NodePath) 
		{
			List<XmlNode> Result = new List<XmlNode>();
			AddXmlNodesWithPath(ParentNodeOrDocument, PathItemSeparator, NodePath, 0, Result);
			return Result;
		}
		
		public static List<XmlNode> FindXmlNodesByPath(
		                                               XmlNode ParentNodeOrDocument,
		                                               string NodePath) 
		{
			List<XmlNode> Result = new List<XmlNode>();
			AddXmlNodesWithPath(ParentNodeOrDocument, DefaultItemSeparator, NodePath, 0, Result);
			return Result;
		}
		
		
		public static XmlNode FindXmlNodeByPath(
		                                            XmlNode ParentNodeOrDocument,
		                                            char PathItemSeparator,
		                                            string NodePath)
		{
			List<XmlNode> Result = new List<XmlNode>();
			XmlNode ResVal = null;
			
			// Just one item list. Enough.
			AddXmlNodesWithPath(ParentNodeOrDocument, PathItemSeparator, NodePath, 1, Result);
			
			
			if (Result.Count > 0) { ResVal = Result[0]; }
			
			return ResVal;
		}


		
		public static XmlNode FindXmlNodeByPath(
		                                        XmlNode ParentNodeOrDocument,
		                                        string NodePath) 
		{

			List<XmlNode> Result = new List<XmlNode>();
			XmlNode ResVal = null;
			
			// Just one item list. Enough.
			AddXmlNodesWithPath(ParentNodeOrDocument, DefaultItemSeparator, NodePath, 1, Result);
			
			
			if (Result.Count > 0) { ResVal = Result[0]; }
			
			return ResVal;

		}
		
		public static bool XmlNodeExists(
		                                 XmlNode ParentNodeOrDocument,
		                                 char PathItemSeparator,
		                                 string NodePath)
		{

			XmlNode TmpResult = FindXmlNodeByPath(ParentNodeOrDocument, PathItemSeparator, NodePath);
			
			return TmpResult != null;

		}
		
		public static bool XmlNodeExists(
		                                 XmlNode ParentNodeOrDocument,
		                                 string NodePath)
		{

			XmlNode TmpResult = FindXmlNodeByPath(ParentNodeOrDocument, NodePath);
			
			return TmpResult != null;

		}
		
		
		

		/// <summary>
		/// The node must carry an attribute collection, as an element does; a null node just gives
		/// false. Value is 0 whenever the result is false.
		/// </summary>
		public static bool ReadIntegerAttributeValue(XmlNode AnXmlNode, string AttributeName, out int Value)
		{
			XmlAttributeCollection TmpAttributes;
			XmlAttribute TmpAttr;
			string TmpStr;
			
			bool Result = false;
			Value = 0;
			
			if (AnXmlNode != null)
			{
				TmpAttributes = AnXmlNode.Attributes;
				TmpAttr = TmpAttributes[AttributeName];
				if (TmpAttr != null)
				{
					TmpStr = TmpAttr.Value;
					// Trimming lets " 42 " parse as 42. Int32.TryParse with its default style
					// still rejects "4.2" and "1,000", and it sets Value to 0 when it fails.
					TmpStr = TmpStr.Trim();
					Result = Int32.TryParse(TmpStr , out Value);
				}
			}
			
			return Result;
		}

		/// <summary>
		/// DefaultValue is returned both when the attribute is missing and when its text is not an
		/// integer.
		/// </summary>
		public static int ReadIntegerAttributeValueDef(XmlNode AnXmlNode, string AttributeName, int DefaultValue){
			int TmpResult;

			if (!ReadIntegerAttributeValue(AnXmlNode, AttributeName, out TmpResult)) { TmpResult = DefaultValue; }
			return TmpResult;
		}

		public static bool ReadNumericAttributeValue(XmlNode AnXmlNode, string AttributeName, out double Value)
		{
			XmlAttributeCollection TmpAttributes;
			XmlAttribute TmpAttr;
			string TmpStr;
			
			bool Result = false;
			Value = 0.0;
			
			if (AnXmlNode != null)
			{
				TmpAttributes = AnXmlNode.Attributes;
				TmpAttr = TmpAttributes[AttributeName];
				if (TmpAttr != null)
				{
					TmpStr = TmpAttr.Value;
					TmpStr = TmpStr.Trim();
					// XML holds numbers with a dot as the decimal separator, whatever the current
					// culture.
					Result = Double.TryParse(TmpStr , System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out Value);
				}
			}
			
			return Result;
		}

		public static double ReadNumericAttributeValueDef(XmlNode AnXmlNode, string AttributeName, double DefaultValue){
			double TmpResult;

			if (!ReadNumericAttributeValue(AnXmlNode, AttributeName, out TmpResult)) { TmpResult = DefaultValue; }
			return TmpResult;
		}
		
		
		/// <summary>
		/// The value is returned untrimmed, and an attribute that is present but empty still counts
		/// as success with "" as the value.
		/// </summary>
		public static bool ReadStringAttributeValue(XmlNode AnXmlNode, string AttributeName, out string Value)
		{
			XmlAttributeCollection TmpAttributes;
			XmlAttribute TmpAttr;
			
			bool Result = false;
			Value = "";
			
			if (AnXmlNode != null)
			{
				TmpAttributes = AnXmlNode.Attributes;
				TmpAttr = TmpAttributes[AttributeName];
				Result = (TmpAttr != null);
				if (Result)
				{
					Value = TmpAttr.Value;
				}
			}
			
			return Result;
		}

		public static string ReadStringAttributeValueDef(XmlNode AnXmlNode, string AttributeName, string DefaultValue){
			string TmpResult;

			// DefaultValue replaces only a missing attribute, not an empty one.
			if (!ReadStringAttributeValue(AnXmlNode, AttributeName, out TmpResult)) { TmpResult = DefaultValue; }
			return TmpResult;
		}


		/// <summary>
		/// The value is trimmed and upper-cased, so " Yes" reads as true. The result reports
		/// whether the text was one of the recognised words; an unrecognised word such as "maybe"
		/// returns false with Value false.
		/// </summary>
		public static bool ReadBooleanAttributeValue(XmlNode AnXmlNode, string AttributeName , out bool Value)
		{
			Value = false;

			string TmpStr;
			
			if (ReadStringAttributeValue(AnXmlNode, AttributeName , out TmpStr))
			{
				TmpStr = TmpStr.Trim();
				TmpStr = TmpStr.ToUpper();
				if ((TmpStr == "TRUE") || (TmpStr == "1") || (TmpStr == "YES") || (TmpStr == "ON") || (TmpStr == "ACTIVE") || (TmpStr == "ENABLED") || (TmpStr == "ALLOWED") || (TmpStr == "VISIBLE") || (TmpStr == "SHOWN") || (TmpStr == "POSITIVE"))
				{
					Value = true;
					return true;
				}
				else if ((TmpStr == "FALSE") || (TmpStr == "0") || (TmpStr == "NO") || (TmpStr == "OFF") || (TmpStr == "INACTIVE") || (TmpStr == "DISABLED") || (TmpStr == "DISALLOWED") || (TmpStr == "INVISIBLE") || (TmpStr == "HIDDEN") || (TmpStr == "NEGATIVE"))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// An unrecognised word falls back to DefaultValue in the same way as a missing attribute.
		/// </summary>
		public static bool ReadBooleanAttributeValueDef(XmlNode AnXmlNode, string AttributeName , bool DefaultValue){
			bool TmpResult;

			if (!ReadBooleanAttributeValue(AnXmlNode, AttributeName, out TmpResult)) { TmpResult = DefaultValue; }
			return TmpResult;
		}
		
		
	}
}
