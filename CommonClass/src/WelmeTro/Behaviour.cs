/*
 * Defines plain data shapes for contexts, context references and dimension-domain pairs, plus a
 * validator that checks one string against a rule picked by a numeric code. ClsContext and
 * ClsContextRef create their ClsDimDom lists empty in their constructors, so callers can add to
 * them without null checks. ClsCollection pairs one context with its list of references, and
 * fn_Validate stands apart from the data classes.
 */
using System;
using System.Collections.Generic;

namespace WelmeTro
{
	public class ClsContext
	{
		public string PropPubStrContextID{set; get;}
  
	    public List<ClsDimDom> PropPubLstDimDom{set; get;}

        public List<ClsDimDom> PropPubLstTypedDimDom {set; get;}

        public List<ClsDimDom> PropPubLstDynDimDom{set; get;}
                
		/// <summary>
		/// Creating all three lists here means a new context never exposes a null list.
		/// </summary>
		public ClsContext()
		{
			PropPubLstDimDom=new List<ClsDimDom>();
            PropPubLstTypedDimDom = new List<ClsDimDom>();
            PropPubLstDynDimDom = new List<ClsDimDom>();        
        }
        
	}

	public class ClsContextRef
	{
        public string PropPubStrPrimaryElement { get; set; }

        public ushort PropPubStrPrimaryElementHashCode { get; set; }



        public List<ClsDimDom> PropPubLstDimDom { get; set; }

	    public string PropPubStrValue{set; get;}

		public string PropPubStrFromDate {set; get;}

		public string PropPubStrToDate {set; get;}

        public string  PropPubStrContextRef {set;get;}

        public string PropPubUnit { set; get; }

        public string PropPubDecimals { set; get; }

        public List<ClsDimDom> PropPubLstTypedDimDom { set; get; }
        
		public string PropPubStrFootNoteId {set; get;}

		public string  PropPubStrFootNoteValue {set; get;}

        /// <summary>
        /// The constructor creates only the two dimension lists; all string properties start out
        /// null.
        /// </summary>
        public ClsContextRef()
		{
            PropPubLstDimDom = new List<ClsDimDom>();
            PropPubLstTypedDimDom = new List<ClsDimDom>();
		}
        		
	}

    public class ClsDimDom
    {
        public string PropPubStrDimension { set; get; }
    
        public ushort PropPubStrDimensionHashCode { get; set; }
    
        public string PropPubStrDomain { set; get; }
        
        public string PropPubStrDomainMember { set; get; }
    }

    public class ClsCollection
    {
        /// <summary>
        /// The constructor does not set this field, so it stays null until a caller assigns it.
        /// </summary>
        public ClsContext Context;
        public List<ClsContextRef> ContextRefList;
        public ClsCollection()
        {
            ContextRefList=new List<ClsContextRef>();
        }
    }

    public class ClsValidateData
    {
        /// <summary>
        /// Returns false as soon as the rule chosen by iValidType fails, and true otherwise. Any
        /// code outside 1 to 9 falls through to true. iLength is read only by the max and min
        /// cases, and a null sValue throws before any rule is checked.
        /// </summary>
        public bool fn_Validate(string sValue,int iValidType,int iLength)
        {
            switch(iValidType)
            {
                //String type non empty
               case 1:
                    if(sValue.Trim()=="")
                    {
                        return false;
                    }
                    break;
                //AlphaNumeric
                case 2:
                    // The pattern looks for any character outside a-z and 0-9, ignoring case, so
                    // an empty string has nothing to match and passes.
                    System.Text.RegularExpressions.Match oRegMatch = System.Text.RegularExpressions.Regex.Match(sValue,
                                             @"[^a-z0-9]",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // The while loop acts as an if, because its body returns straight away.
                    while(oRegMatch.Success)
                    {
                        return false;
                    }
                    break;
                //Alpha
                case 3:
                    System.Text.RegularExpressions.Match oRegMatch1 = System.Text.RegularExpressions.Regex.Match(sValue,
                        @"[^a-z]",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    while(oRegMatch1.Success)
                    {
                        return false;
                    }
                    break;
                //Max
                case 4:
                    // iLength is an inclusive maximum: with 10, an 11-character value fails and a
                    // 10-character one passes.
                    if(sValue.Length>iLength)
                    {
                        return false;
                    }
                    break;
                //E-Mail
                case 5:
                    // Unlike the other cases, this one returns the match result directly instead
                    // of breaking out to the shared true.
                    return System.Text.RegularExpressions.Regex.IsMatch(sValue, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                //Min
                case 6:
                    // iLength is an inclusive minimum: with 3, "ab" fails and "abc" passes.
                    if(sValue.Length<iLength)
                    {
                        return false;
                    }
                    break;
                //Number
                case 7:
                    // The anchors and the + quantifier make an empty string, or one like "12a",
                    // fail; only strings made wholly of digits pass.
                    System.Text.RegularExpressions.Match oRegMatch3 = System.Text.RegularExpressions.Regex.Match(sValue,
                        @"^[0-9]+$",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    while(!oRegMatch3.Success)
                    {
                        return false;
                    }
                    break;
                //PAN Number
                case 8:
                    // With IgnoreCase, lowercase letters also satisfy the letter positions of the
                    // pattern.
                    System.Text.RegularExpressions.Match oRegMatch4 = System.Text.RegularExpressions.Regex.Match(sValue,
                        @"[A-Z]{5}[0-9]{4}[A-Z]{1}",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    while(!oRegMatch4.Success)
                    {
                        return false;
                    }
                    break;

                case 9:
                    System.Text.RegularExpressions.Match oRegMatch5 = System.Text.RegularExpressions.Regex.Match(sValue,
                        @"^-?[0-9]{0,12}\.?[0-9]{0,8}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    while (oRegMatch5.Success)
                    {
                        return false;
                        
                    }
                    break;


            }
            return true;
        }
    }
}
