/*
 * Holds an array range as begin, end and length values and renders it as an array prefix for a
 * type declaration.
 */
using System;

namespace AllenbradelyConverter
{
    public class IDimension
    {
        private int begin;
	    private int end;
	    private int length;

        // Return dimensions like "Array [x..y] of"
	    public int Begin
	    {
		    get 
		    { 
			    return begin;
		    }
		    set 
		    { 
			    begin = value;
		    }
	    }

	    public int End
	    {
		    get 
		    { 
			    return end;
		    }
		    set 
		    { 
			    end = value;
		    }
	    }

	    public int Length
	    {
		    get 
		    { 
			    return length;
		    }
		    set 
		    { 
			    length = value;
		    }
	    }
        public override string ToString()
        {
            // An end of zero or less renders as no prefix: new IDimension(5) gives "Array [0..5]
            // of " while new IDimension(0) gives an empty string.
            if (End > 0)
            {
                return string.Format("Array [{0}..{1}] of ",Begin, End);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Length is still zero here, so all three fields end at zero and ToString returns empty.
        /// </summary>
        public IDimension()
	    {
		    this.Length = Length;
		    this.Begin = 0;
		    this.End = Length;
	    }

	    public IDimension(int n)
	    {
		    Length = 0;
		    Begin = 0;
		    End = n;
	    }
	    private IDimension Normalize()
	   {
		    
		    return null;
	    }
    }
}
