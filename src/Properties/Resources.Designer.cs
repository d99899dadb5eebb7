#pragma warning disable 1591

namespace GeoSearch.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager のインスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GeoSearch.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースに関して現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   結果の地図表示 に類似した文字列を検索します。
        /// </summary>
        public static string B_MAP {
            get {
                return ResourceManager.GetString("B_MAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   検索 に類似した文字列を検索します。
        /// </summary>
        public static string B_SEARCH {
            get {
                return ResourceManager.GetString("B_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一致する検索結果がありませんでした に類似した文字列を検索します。
        /// </summary>
        public static string E_NOTFOUND {
            get {
                return ResourceManager.GetString("E_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   都道府県 に類似した文字列を検索します。
        /// </summary>
        public static string L_AREA {
            get {
                return ResourceManager.GetString("L_AREA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   市区町村 に類似した文字列を検索します。
        /// </summary>
        public static string L_CITY {
            get {
                return ResourceManager.GetString("L_CITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合計：{0} に類似した文字列を検索します。
        /// </summary>
        public static string L_TOTAL {
            get {
                return ResourceManager.GetString("L_TOTAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   町丁目 に類似した文字列を検索します。
        /// </summary>
        public static string L_TOWN {
            get {
                return ResourceManager.GetString("L_TOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}  合計：{1} に類似した文字列を検索します。
        /// </summary>
        public static string M_TOTAL {
            get {
                return ResourceManager.GetString("M_TOTAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GeoSearch に類似した文字列を検索します。
        /// </summary>
        public static string T_APPNAME {
            get {
                return ResourceManager.GetString("T_APPNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   クリップボードにコピー に類似した文字列を検索します。
        /// </summary>
        public static string T_CLIPCOPY {
            get {
                return ResourceManager.GetString("T_CLIPCOPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   google のリスト に類似した文字列を検索します。
        /// </summary>
        public static string T_GOOGLE {
            get {
                return ResourceManager.GetString("T_GOOGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   lat に類似した文字列を検索します。
        /// </summary>
        public static string T_LATITUDE {
            get {
                return ResourceManager.GetString("T_LATITUDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   完結 に類似した文字列を検索します。
        /// </summary>
        public static string T_LOCAL {
            get {
                return ResourceManager.GetString("T_LOCAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   lon に類似した文字列を検索します。
        /// </summary>
        public static string T_LONGITUDE {
            get {
                return ResourceManager.GetString("T_LONGITUDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   都道府県、市区町村、町丁目のいずれかを入力してください に類似した文字列を検索します。
        /// </summary>
        public static string W_SEARCH {
            get {
                return ResourceManager.GetString("W_SEARCH", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
