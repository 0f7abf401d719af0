/*
 * Loads one language's strings from a text resource into a static array and serves them by integer
 * or ID index. The constructor picks a resource by Lang, falls back to the English file if that
 * one is missing, and splits the text into lines; the indexers and Length then read that array.
 * Because strList is static, every instance reads whichever language was constructed last.
 */
using UnityEngine;

public sealed class LocalizedStringsList{
	/// <summary>
	/// Declaration order gives each language an integer from 0 for English to 5 for Portuguese.
	/// </summary>
	public enum Lang{
		English,
		French,
		Italian,
		German,
		Spanish,
		Portuguese,
	}
	/// <summary>
	/// Each ID value is the position of its string among the non-empty lines of the loaded file;
	/// for example STR_BACK, 28, reads the twenty-ninth non-empty line. The ID_n entries only give
	/// names to positions.
	/// </summary>
	public enum ID{
		ID_0 = 0,
		STR_TOUCH_TO_PLAY = 1,
		ID_2 = 2,
		ID_3 = 3,
		ID_4 = 4,
		ID_5 = 5,
		ID_6 = 6,
		ID_7 = 7,
		STR_NOVICE = 8,
		STR_ADVANCED = 9,
		STR_PRO = 10,
		ID_11 = 11,
		ID_12 = 12,
		ID_13 = 13,
		STR_TRACK = 14,
		ID_15 = 15,
		ID_16 = 16,
		ID_17 = 17,
		ID_18 = 18,
		STR_COMMUNITY = 19,
		ID_20 = 20,
		ID_21 = 21,
		ID_22 = 22,
		ID_23 = 23,
		ID_24 = 24,
		ID_25 = 25,
		ID_26 = 26,
		ID_27 = 27,
		STR_BACK = 28,
		ID_29 = 29,
		ID_30 = 30,
		ID_31 = 31,
		ID_32 = 32,
		ID_33 = 33,
		ID_34 = 34,
		ID_35 = 35,
		ID_36 = 36,
		ID_37 = 37,
		ID_38 = 38,
		ID_39 = 39,
		ID_40 = 40,
		ID_41 = 41,
		ID_42 = 42,
		ID_43 = 43,
		ID_44 = 44,
		ID_45 = 45,
		ID_46 = 46,
		ID_47 = 47,
		STR_YES = 48,
		STR_NO = 49,
		ID_50 = 50,
		ID_51 = 51,
		ID_52 = 52,
		ID_53 = 53,
		ID_54 = 54,
		ID_55 = 55,
		ID_56 = 56,
		ID_57 = 57,
		ID_58 = 58,
		ID_59 = 59,
		ID_60 = 60,
		ID_61 = 61,
		ID_62 = 62,
		ID_63 = 63,
		ID_64 = 64,
		ID_65 = 65,
		ID_66 = 66,
		ID_67 = 67,
		ID_68 = 68,
		ID_69 = 69,
		ID_70 = 70,
		ID_71 = 71,
		STR_1ST = 72,
		STR_2ND = 73,
		STR_3RD = 74,
		STR_4TH = 75,
		ID_76 = 76,
		ID_77 = 77,
		ID_78 = 78,
		ID_79 = 79,
		ID_80 = 80,
		ID_81 = 81,
		ID_82 = 82,
		ID_83 = 83,
		ID_84 = 84,
		ID_85 = 85,
		ID_86 = 86,
		ID_87 = 87,
		ID_88 = 88,
		ID_89 = 89,
		ID_90 = 90,
		ID_91 = 91,
		ID_92 = 92,
		ID_93 = 93,
		ID_94 = 94,
		ID_95 = 95,
		ID_96 = 96,
		ID_97 = 97,
		ID_98 = 98,
		ID_99 = 99,
		ID_100 = 100,
		ID_101 = 101,
		ID_102 = 102,
		ID_103 = 103,
		ID_104 = 104,
		ID_105 = 105,
		ID_106 = 106,
		ID_107 = 107,
		STR_RATE_1 = 108,
		STR_RATE_2 = 109,
		STR_RATE_3 = 110,
		STR_RATE_4 = 111,
		STR_RATE_5 = 112,
		ID_113 = 113,
		ID_114 = 114,
		ID_115 = 115,
		ID_116 = 116,
		STR_LOADING = 117,
		STR_SKIP = 118,
		STR_DISMISS = 119,
		STR_BUY = 120,
		STR_OK = 121,
		STR_CANCEL = 122,
		STR_CONTINUE = 123,
		STR_YOU_WANT_TO_QUIT = 124,
		STR_ARE_YOU_SURE = 125,
		STR_FB_LIKE_US = 126,
		STR_FB_EARN_COINS = 127,
		STR_CONTROL = 128,
		STR_LATER = 129,
		STR_RATE = 130,
		STR_IF_YOU_LIKE_THIS_GAME = 131,
		STR_PLEASE_RATE = 132,
		STR_UPDATE_TRACK_1 = 133,
		STR_UPDATE_TRACK_2 = 134,
		STR_GAME_TESTER = 135,
		STR_GAME_DESIGN = 136,
		STR_LEAD_PROGRAMMER = 137,
		STR_BROWSE = 138,
		STR_TRACKS = 139,
		STR_CLOSE_TRACK = 140,
		STR_OVERWRITE = 141,
		STR_CLICK_TO_LOAD = 142,
		STR_GRIP = 143,
		STRING_ACELL = 144,
		STR_SPEED = 145,
		STR_YOUR_CAR = 146,
		STR_ENGINE = 147,
		STR_CHASSIS = 148,
		STR_WHEELS = 149,
		STR_TIRES = 150,
		STR_CAR = 151,
		STR_SUSPENSION = 152,
		STR_CARS_AND_UPGRADES = 153,
		STR_EQUIP = 154,
		STR_EQUIPED = 155,
		STR_BOUGHT = 156,
		STR_PLACE = 157,
		STR_EMPTY_DOWNLOADED_TRACKS_WARN = 158,
		STR_EMPTY_CREATED_TRACKS_WARN = 159,
		STR_CONGRATULATIONS = 160,
		STR_TRACK_WAS_SHARED = 161,
		STR_WAITING_SERVER_RESPONSE = 162,
		STR_QUIT_EDITOR = 163,
		STR_EDITOR_INVALID_PATH = 164,
		STR_PROCESS_WITH_SUCCESS = 165,
		STR_TRACKS_COMMUNITY = 166,
		STR_DOWNLOAD = 167,
		STR_CONTACTING_STORE = 168,
		STR_BUY_COINS = 169,
		STR_FREE_COINS = 170,
		STR_NOT_ENOUGH_COINS = 171,
		STR_COINS = 172,
		STR_TIRE = 173,
		STR_WHEEL = 174,
		STR_CARS = 175,
		STR_PLAYER_TRACK = 176,
		ID_177 = 177,
		ID_178 = 178,
		ID_179 = 179,
		ID_180 = 180,
		ID_181 = 181,
		ID_182 = 182,
		ID_183 = 183,
		ID_184 = 184,
		ID_185 = 185,
		ID_186 = 186,
		ID_187 = 187,
		ID_188 = 188,
		ID_189 = 189,
		ID_190 = 190,
		ID_191 = 191,
		ID_192 = 192,
		ID_193 = 193,
		ID_194 = 194,
		ID_195 = 195,
		ID_196 = 196,
		ID_197 = 197,
		ID_198 = 198,
		ID_199 = 199,
		ID_200 = 200,
		ID_201 = 201,
		STR_FREE = 202,
		STR_ACCELERATOR = 203,
		STR_SCREEN_CONTROLER = 204,
		STR_USE_KEYS = 205,
		STR_KEYBOARD_TITLE = 206,
		STR_MOUSETEXT = 207,
		STR_MOUSETITLE = 208,
		STR_TOUCH_TEXT = 209,
		ID_210 = 210,
		ID_211 = 211,
		ID_212 = 212,
		ID_213 = 213,
		ID_214 = 214,
		ID_215 = 215,
		ID_216 = 216,
		ID_217 = 217,
		STR_LANGUAGE = 218,
		STR_BASIC = 219,
		STR_GREAT = 220,
		STR_RICH = 221,
		STR_MILLIONAIRE = 222,
		STR_PRESIDENTIAL = 223,
		STR_SUPREME = 224,
		ID_COINS = 225,
		STR_DOWNLOAD_DONE = 226,
		STR_CANT_RATE_YOUR = 227,
		STR_PLEASE_DOWNLOAD_TRACK = 228,
		STR_DELETED_W_SUCCESS = 229,
		STR_YOU_HAVE_COMPLETED = 230,
		STR_NOW_IMPROVE = 231,
		STR_DONT_HAVE_TRACK_TO_LOAD = 232,
		STR_EMPTY = 233,
		STR_OUT_OF_BOUNDS = 234,
		STR_CLICK_TO_PLAY = 235,
		STR_MAX_PIECES = 236,
		STR_EMPTY_CREATED_TRACKS_WARN_TOUCH = 237,
		STR_YOU_EARNED = 238,
		STR_PURCHASE_ERROR = 239,
		STR_INVALID_ITEM = 240,
		STR_THE_SPC_CAR_1 = 241,
		STR_THE_SPC_CAR_2 = 242,
		STR_THE_SPC_CAR_3 = 243,
		STR_THE_SPC_CAR_4 = 244,
		STR_IS_AVAILABLE_IN_GARAGE = 245,
	}
	
	/// <summary>
	/// Shared by all instances and replaced by each construction, so indexing before any instance
	/// has been built throws a NullReferenceException.
	/// </summary>
	private static string[] strList;
	
	public LocalizedStringsList(Lang aLang){
		
		TextAsset targetString;
		// Any Lang value without its own case, English included, takes the default English
		// resource.
		switch(aLang){
			case Lang.French : 
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_FRA");
				break;
			case Lang.Italian: 
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_ITA");
				break;
			case Lang.German:
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_DEU");
				break;
			case Lang.Spanish:
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_SPA");
				break;
			case Lang.Portuguese:
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_PTB");
				break;
			default :
				targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_ENU");
				break;
		}
		
		// Resources.Load returns null when no resource matches the path, so a missing language
		// file falls back to English; if the English file is missing too, reading its text below
		// throws.
		if(targetString == null){
			targetString = (TextAsset)Resources.Load("LocalizedStrings/Strings_ENU");
			Debug.LogError("Strings for language "+aLang+" not found! Loading English");
		}
		
		// Splits on newline only and drops empty entries, so blank lines take no index and do not
		// shift the strings after them: the text "a\n\nb" gives two entries, and index 1 is "b".
		strList = targetString.text.Split(new char[1] {'\n'}, System.StringSplitOptions.RemoveEmptyEntries);	

	}
	
	/// <summary>
	/// Reads by raw position; an index below zero or at least Length throws
	/// IndexOutOfRangeException.
	/// </summary>
	public string this[int i]{
		get{
			return strList[i];
		}
	}
	/// <summary>
	/// Casts the ID to its integer value, so ID.STR_YES reads index 48.
	/// </summary>
	public string this[ID i]{
		get{
			return strList[(int)i];
		}
	}
	
	/// <summary>
	/// Number of non-empty lines loaded, one more than the highest valid index.
	/// </summary>
	public int Length {
		get{
			return strList.Length;
		}
	}
}
