/*
 * Matches a string against a case-insensitive wildcard filter: '*' stands for any run, '?' for one
 * character, and "<...>" for a set of characters or ranges such as "a-z"; any other character must
 * match exactly. MatchesCore walks the filter with i and the value with ji, and on '*' tries the
 * rest of the filter recursively at every later position in the value.
 */
using System;

namespace DataAccess
{
	internal class WildcardMatcher
	{
		internal static char SetNegate = '^';
		internal static char SetOpen = '<';
		internal static char SetClose = '>';

		public static bool Matches(string convStr, string filter)
		{
			return WildcardMatcher.MatchesCore(convStr.ToLower(), filter.ToLower());
		}
		
		public static bool MatchesCore(string strValue, string filter)
		{
			int i = 0;
			int ji = 0;
			for (; ; )
			{
	            // The filter is used up, so the match succeeds only if the value is used up as
	            // well.
	            if (filter.Length == i)
	            {
	                if (strValue.Length != ji)
	                {
	                	return false;
	                }

	                return true;
	            }
	            
	            // Once the value is used up, only a '*' can still match, by taking an empty run.
	            if (strValue.Length == ji && filter[i] != '*')
	            {
	            	return false;
	            }
	            
	            if (filter[i] == '*')
	            {
	                i++;
	                
	                if (filter.Length == i)
	                {
	                    return true;
	                }
	                else
	                {
	                    for (; ; )
	                    {
	                        // This loop backtracks: for "*b" against "aab" it tries "aab", "ab"
	                        // and then "b", which succeeds.
	                        if (WildcardMatcher.MatchesCore(
	                        	strValue.Substring(ji), filter.Substring(i)))
	                        {
	                            return true;
	                        }
	                        
	                        if (strValue.Length == ji)
	                        {
	                        	return false;
	                        }
	                        
	                        ji++;
	                    }
	                }
	            }
	            
	            if (filter[i] == '?')
	            {
	                i++;
	                ji++;
	                continue;
	            }
	            else if (filter[i] == WildcardMatcher.SetOpen)
	            {
	                i++;
	                for (; ; )
	                {
	                	// Reaching '>' or the end of the filter without a hit means the character
	                	// is not in the set, so the whole match fails.
	                	if (filter.Length == i || filter[i] == WildcardMatcher.SetClose)
	                	{
	                		return false;
	                	}
	                	
	                	if (filter[i] == strValue[ji])
	                	{
	                		break;
	                	}
	                	
	                	if (i + 1 < filter.Length && filter[i + 1] == '-')
	                	{
	                		if (filter.Length <= i + 2)
	                		{
	                			return false;
	                		}
	                		
	                		char endban = filter[i + 2];
	                		
	                		// A range may be written in either order: "<z-a>" accepts 'm' just as
	                		// "<a-z>" does.
	                		if ((filter[i] <= strValue[ji] && 
	                			endban >= strValue[ji]) || (
	                			filter[i] >= strValue[ji] && 
	                			endban <= strValue[ji]))
	                		{
	                			break;
	                		}
	                		// This skips past the dash and the range's end character; the i++
	                		// below then moves to the next set member.
	                		i += 2;
	                	}
	                	
	                	i++;
	                }
	                
	                // After a hit, the rest of the set is skipped up to '>'; if '>' is missing, i
	                // stops at the last index so the i++ below ends the filter.
	                while (filter[i] != WildcardMatcher.SetClose)
	                {
	                	i++;
	                	if (filter.Length == i)
	                	{
	                		i--;
	                		break;
	                	}
	                }
                		
                i++;
                ji++;
                continue;
            }
	            
	            // MatchesCore compares exactly; only Matches lower-cases both strings first.
	            if (filter[i] == strValue[ji])
	            {
	            	i++;
	            	ji++;
	            	continue;
	            }
	            
	            return false;
			}
		}
	}
}
