/*
 * Turns a compact JSON object string into indented text with one item per line, for logging.
 * Format hands the string to a new Parser. ParseObject and ParseArray cut a body into top-level
 * items with SplitEntities. ParseEntity cuts each item at its first colon and recurses when the
 * value starts with '{' or '['. PrintLine writes every line into a shared StringBuilder, indented
 * two spaces per level. If the input does not begin with '{', or parsing throws, Format logs a
 * warning and returns the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JsonStringToHunamReadable
{
	private const int UserClassPrintCount = 0;
	private const bool FullArrayEntiry = true;

	/// <summary>
	/// This is static and never reset, so it counts "user" entries at depth 3 across every Format
	/// call for the life of the process, and only the first one ever seen is printed in full.
	/// </summary>
	private static int CurrentUserClassPrintCount = 0;

	public static string Format(string jsonString, int maxArrayEntityPrintCount = int.MaxValue)
	{
		if(string.IsNullOrEmpty(jsonString))
		{
			return jsonString;
		}

        maxArrayEntityPrintCount = int.MaxValue;
        Parser parser = new Parser();
        try
        {
            // Any exception from the recursive parse, such as an empty value after a colon, lands
            // in the catch below and ends in the same fallback as an empty result.
            string ret = parser.Parse(jsonString, maxArrayEntityPrintCount);
            if (!string.IsNullOrEmpty(ret))
            {
                return ret;
            }
        }
        catch(Exception)
        {
        }

        Debug.LogWarning("fail to parse json string....\n" + jsonString);
		return jsonString;
    }


    private class Parser
	{
		/// <summary>
		/// sb collects the whole output, while tempSb is scratch space used only by SplitEntities.
		/// </summary>
		private StringBuilder sb;
		private StringBuilder tempSb;

		private const int StepSpaceCount = 2;

		//配列要素が多すぎて見づらいと思ったのでパーシングする数を制限する機能
		private int maxArrayEntityPrintCount = int.MaxValue;

		public string Parse(string jsonString, int maxArrayEntityPrintCount = int.MaxValue)
		{
			if(string.IsNullOrEmpty(jsonString))
			{
				return string.Empty;
			}

			if(jsonString[0] != '{')
			{
				return string.Empty;
			}

			this.maxArrayEntityPrintCount = maxArrayEntityPrintCount;

			// Fresh builders on each Parse call mean output from an earlier call never carries
			// over.
			sb = new StringBuilder ();
			tempSb = new StringBuilder ();
			// Starting at depth 0 makes top-level keys print at depth 1, two spaces in.
			ParseObject (jsonString, 0);

			return this.sb.ToString ();
		}


		private void ParseObject(string str, int stepCount)
		{
			string[] entities = SplitEntities (str);
			if(entities.Length > 0)
			{
				foreach(string entity in entities)
				{
					ParseEntity (entity, stepCount + 1);
				}
			}
			else
			{
				// This is reached for "{}", since SplitEntities finds nothing between the braces.
				PrintLine ("null", stepCount);
			}
		}


		private void ParseArray(string str, int stepCount)
		{
			string[] entities = SplitEntities (str);
			if(entities.Length > 0)
			{
				int count = 0;

				foreach(string entity in entities)
				{
					// An empty item, as between the two commas of "[1,,2]", is skipped and takes
					// no number.
					if(string.IsNullOrEmpty(entity))
					{
						continue;
					}
					
					// Items are numbered from 1 as "1>", "2>", and each item's content is printed
					// one level deeper.
					PrintLine (string.Format("{0}>", count + 1), stepCount);

					if (entity[0] == '{')
						ParseObject (entity, stepCount + 1);
					else if (entity[0] == '[')
						ParseArray (entity, stepCount + 1);
					else
						ParseEntity(entity, stepCount + 1);

					count++;

					// With a limit of 2, two items print and then "..." ends the array.
					if(count >= maxArrayEntityPrintCount)
					{
						PrintLine ("...", stepCount + 1);
						break;
					}
				}
			}
			else
			{
				PrintLine ("none", stepCount);
			}
		}


		private void ParseEntity(string str, int stepCount)
		{
            // Zero means every "user" at depth 3 after the first is abbreviated.
            int debugAbbreviationUserClass = 0;

			// There are two elements only when a colon appears after the first character, so bare
			// array values such as 5 fall through and print as they are.
			string[] elements = SplitElements (str);
			if(elements.Length == 2)
			{
				//some_user_data:{} みたいなパターンは: を入れて改行する
				if(stepCount == 3 && elements[0] == "\"user\"")
				{
					CurrentUserClassPrintCount ++;
					// With a non-zero value n, every nth entry would still print in full; for
					// example, n = 3 prints the 3rd, 6th and so on.
					if(CurrentUserClassPrintCount > 1 && (debugAbbreviationUserClass == 0 || CurrentUserClassPrintCount % debugAbbreviationUserClass != 0))
					{
                        PrintLine("\"user\" : ignore printing.....", stepCount);
						return;
					}
				}

				// An empty value after the colon makes this index throw.
				char ch = elements [1] [0];
				if (ch == '{') 
				{
					PrintLine (elements [0] + ":", stepCount);
					ParseObject (elements[1], stepCount + 1);
					return;
				}
				
				if(ch == '[')
				{
					PrintLine (elements [0] + ":", stepCount);
					ParseArray (elements[1], stepCount + 1);
					return;
				}
			}

			// Scalars print as the raw "key":value text, with the quotes kept.
			PrintLine (str, stepCount);
		}


		private void PrintLine(string str, int stepCount)
		{
			// For example, depth 3 gives six leading spaces.
			sb.Append (' ', stepCount * StepSpaceCount);
			sb.AppendLine (str);
		}




		/// <summary>
		/// オブジェクトやArrayの要素を改行で分ける
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private string[] SplitEntities(string str)
		{
			if(string.IsNullOrEmpty(str))
			{
				return new string[0];
			}
            
            int nestCount = 0;
			// Sharing tempSb across recursion levels works because each call finishes splitting
			// and returns an array before any recursion starts.
			this.tempSb.Length = 0;
            List<string> result = new List<string>();
           
			// The loop skips the first and last characters, which drops the enclosing braces or
			// brackets. For example, {"a":1,"b":[2,3]} gives "a":1 and "b":[2,3], because
			// nestCount is 1 at the inner comma, so that comma is kept.
			for(int i = 1; i < str.Length -1; i++)
			{
				char ch = str [i];
				if(ch == ',')
				{
					if(nestCount == 0)
					{
						result.Add(this.tempSb.ToString());
						this.tempSb.Length = 0;
						continue;
					}
				}
				else if(ch == '{' || ch == '[')
				{
					nestCount ++;
				}
				else if(ch == '}' || ch == ']')
				{
					nestCount --;
				}
				
				this.tempSb.Append (ch);
			}

			// Text after the last comma is added only if it is non-empty, so a trailing comma adds
			// no empty item.
			if(this.tempSb.Length > 0)
			{
				result.Add(this.tempSb.ToString());
			}

			return result.ToArray();
		}


		/// <summary>
		/// "key":"value"
		/// を要素に分割する
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private string[] SplitElements(string str)
		{
			// The string is split at the first colon, so later colons stay in the value. A colon
			// at index 0, or no colon at all, returns no elements.
			int index = str.IndexOf(':');
			if(index <= 0)
			{
				return new string[0];
			}

			List<string> result = new List<string>();
			result.Add(str.Substring(0, index));
			result.Add(str.Substring(index + 1));
			return result.ToArray();
		}
	}




}
