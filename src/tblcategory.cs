/*
 * Field-only data classes with no behavior for categories, price limits, items, brands, filters,
 * shop offers, item properties, news, comments, chart points, users, ads, top-item queries and
 * tblniazitem listings. Among the list fields, only tblfilteratt.Filteritems is initialized, so
 * Thumblist, itemlist and niazlist start out null and readers must handle that. Prices are long
 * fields everywhere except tblniazitem.price, which is a string.
 */
using System;
using System.Collections.Generic;

namespace brasaren
{
	public class tblpricelimit{
		public long maxprice;
		public long minprice;
	}

	public class tblCategory
	{
		public long ID;
		public string title;
		public bool islast;
		public long fatherid;
		public string findstr;
	}

	public class tblItem
	{
		public long ID;
		public string Title;
		public string Title2;
		/// <summary>
		/// A short value caps offercount at 32767.
		/// </summary>
		public short offercount;
		public long minprice;
		public long maxprice;
		public long pprice;
		public string imgurl;
		/// <summary>
		/// This list starts null until a caller assigns one.
		/// </summary>
		public List<string> Thumblist;
	}

	public class tblBrand
	{
		public long ID;
		public string titlefa;

	}

	public class tblfilteritem
	{
		public long ID;
		public string title;
	}

	public class tblfilteratt
	{
		public string Atttitle;
		/// <summary>
		/// Starting with an empty list lets callers add filter items straight away without a null
		/// check.
		/// </summary>
		public List<tblfilteritem> Filteritems = new List<tblfilteritem>();
	}

	public class tblshopproduct
	{
		public long id;
		public long shopid;
		public string shoptitle;
		public string itemtitle;
		public string shoplocation;
		public string buyurl;
		public string garanty;
		public string shopdesc;
		public string shoplogo;
		public bool isspecial;
		public bool islock;
		public long price;
		public long specialprice;
		public string tell;
		public bool notshopsite;
		public bool notvalidprice;
		public long pprice;
	}

	public class tblitemproperties
	{
		public string grouptitle;
		public string atttitle;
		public string val;
	}

	public class tbloutnews
	{
		public string title;
		public string url;
		public string summry;
		public string img;
	}

	public class tblcomment
	{
		public DateTime intime;
		public string commenttext;
		public string comentusername;
	}

	public class tblchartval
	{
		public string xval;
		/// <summary>
		/// The y value is a float and the x value a string, so points are keyed by text.
		/// </summary>
		public float yval;
	}

	public class tbluser
	{
		public long id;
		public string fullname;
		public string mobile;
		public string email;
		public string pass;
	}

	public class tblads
	{
		public string imgurl;
		public string link;
	}
		

	/// <summary>
	/// This class mixes query settings such as sort, filter, brand and price range with the
	/// resulting itemlist, which starts null.
	/// </summary>
	public class tbltopitems
	{
		public string maintitle;
		public string sort;
		public string sortmod;
		public long catid;
		public string filter;
		public long brandid;
		public bool onlyhasprice;
		public string selectstr;
		public string searchstr;
		public long minprice;
		public long maxprice;
		public List<tblItem> itemlist;
	}

	public class tblniazimportant
	{
		public string niazsite;
		public List<tblniazitem> niazlist;
	}

	public class tblniazitem
	{
		public string title;
		public string mahal;
		public string intimestr;
		/// <summary>
		/// This price is text rather than a number, unlike the long price fields elsewhere in this
		/// file.
		/// </summary>
		public string price;
		public string mainimg;
		public string URL;
	}
}
