/*
 * Turns an in-app purchase backend (an rPSMPurchase built in Initialize) into a state machine that
 * Update advances once per frame. GetAllItemInfo starts a setup that asks the backend for product
 * info, then ticket info, then starts its dialog, each on a later frame once no backend dialog is
 * busy. Any leftover consumable ticket is then consumed before the machine rests in Idol. Purchase
 * and Consume look a product up by label and start a request. The callbacks passed to the backend,
 * OnPurchased and OnConsumed, add jewels or storage slots to GameMain's game data, save, and call
 * the caller's callback. PurchaseItemCreater maps backend products to item objects through the
 * jewel table, and a backend error sets IsError until Reset.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// 課金アイテムクリエーター
    /// </summary>
    public static class PurchaseItemCreater
    {
        /// <summary>
        /// 課金アイテム生成
        /// </summary>
        /// <returns>課金アイテムインターフェイス</returns>
        /// <param name="product">課金アイテム情報</param>
        public static iPurchaseItem Create(riInAppPurchaseProduct product )
        {
            // Scans PurchaseJewelData.sData in order and wraps the first entry whose ProductLabel
            // equals the product's label. With duplicate labels the earliest wins, and a product
            // with no entry gives null, which every caller in this file checks for and skips.
            iPurchaseItem setp = null;
            foreach( PurchaseJewelData d in PurchaseJewelData.sData )
            {
                if ( d.ProductLabel == product.Label )
                {
                    // The jewel count comes from the table entry, not from the backend product, so
                    // the amount later added by OnConsumed is set by the table.
                    setp = new JewelPurchaseInfo( product, d.Jewel );
                    break;
                }
            }
            return setp;
        }
    }

    /// <summary>
    /// ジュエル購入用情報
    /// </summary>
    public class JewelPurchaseInfo : iPurchaseItem
    {
        /// <summary>
        /// 値段
        /// </summary>
        /// <value></value>
        public string Price { get; protected set; }
        /// <summary>
        /// アイテム名
        /// </summary>
        /// <value></value>
        public string Name { get; protected set; }
        /// <summary>
        /// アイテムID
        /// </summary>
        /// <value></value>
        public string Label { get; protected set; }
        /// <summary>
        /// 消費型のアイテムか
        /// </summary>
        /// <value></value>
        public bool IsConsume { get; protected set; }
        /// <summary>
        /// 非消費型の場合購入済みか
        /// </summary>
        /// <value></value>
        public bool IsPurchased { get; protected set; }
        /// <summary>
        /// アイテム数
        /// </summary>
        /// <value></value>
        public int Number { get; protected set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="product">アイテム情報</param>
        /// <param name="number">アイテム数</param>
        public JewelPurchaseInfo(riInAppPurchaseProduct product,int number)
        {
            // Every field except Number is read from the backend product once, at creation;
            // IsPurchased takes the product's IsTicketValid.
            Price = product.Price;
            Name = product.Name;
            Label = product.Label;
            IsConsume = product.IsConsumable;
            IsPurchased = product.IsTicketValid;
            Number = number;
        }
    }

    /// <summary>
    /// ストレージ購入用情報
    /// </summary>
    public class StoragePurchaseInfo : iPurchaseItem
    {
        /// <summary>
        /// 値段
        /// </summary>
        /// <value></value>
        public string Price { get; protected set; }
        /// <summary>
        /// アイテム名
        /// </summary>
        /// <value></value>
        public string Name { get; protected set; }
        /// <summary>
        /// アイテムID
        /// </summary>
        /// <value></value>
        public string Label { get; protected set; }
        /// <summary>
        /// 消費型のアイテムか
        /// </summary>
        /// <value></value>
        public bool IsConsume { get; protected set; }
        /// <summary>
        /// 非消費型の場合購入済みか
        /// </summary>
        /// <value></value>
        public bool IsPurchased { get; protected set; }
        /// <summary>
        /// アイテム数
        /// </summary>
        /// <value></value>
        public int Number { get; protected set; }

        /// <summary>
        /// アイテムの開閉フラグ番号
        /// </summary>
        /// <value></value>
        public int No { get; protected set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="product">アイテム情報</param>
        /// <param name="number">アイテム数</param>
        /// <param name="no">アイテムの開閉フラグ番号</param>
        public StoragePurchaseInfo( riInAppPurchaseProduct product, int number, int no )
        {
            // Filled the same way as JewelPurchaseInfo; No is the index that OnConsumed sets in
            // Town.PurchaseStorages when this product is granted.
            Price = product.Price;
            Name = product.Name;
            Label = product.Label;
            IsConsume = product.IsConsumable;
            IsPurchased = product.IsTicketValid;
            Number = number;
            this.No = no;
        }
    }

    /// <summary>
    /// 自作的な課金処理
    /// </summary>
    public class LoguePurchase
    {
        /// <summary>
        /// 課金シーケンス
        /// </summary>
        public enum PurchaseSeq
        {
            /// <summary>
            /// The numeric order matters: ReturnSequence treats any value below
            /// CheckNotConsumeTicket (Init, Init2, Init3) as an unfinished setup and restarts it
            /// from Init.
            /// </summary>
            Init = 0,
            Init2,
            Init3,
            CheckNotConsumeTicket,
            Idol,
            Play,
            Error,

            Max
        }

        /// <summary>
        /// エラーか
        /// </summary>
        /// <value></value>
        public bool IsError { get; protected set; }
        /// <summary>
        /// エラーID
        /// </summary>
        /// <value></value>
        public rErrorKind ErrorID
        {
            get
            {
                // Read from the backend on every access rather than stored here.
                return _purchase.GetErrorID();
            }
        }
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        /// <value></value>
        public string ErrorMessage
        {
            get
            {
                return _purchase.GetErrorMessage();
            }
        }

        /// <summary>
        /// 処理中か
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // True from GetAllItemInfo until the Init3 step clears _isRequest; a set IsError
                // also ends it, and Update drops the request while the error lasts.
                return _isRequest && !IsError;
            }
        }

        /// <summary>
        /// 課金クラス
        /// </summary>
        private riPurchase _purchase;
        /// <summary>
        /// 処理シーケンス
        /// </summary>
        private PurchaseSeq _purSeq;
        /// <summary>
        /// リクエスト中か
        /// </summary>
        private bool _isRequest;
        /// <summary>
        /// 課金アイテム情報リクエストの対象アイテム
        /// </summary>
        private string[] _getLabel;

        /// <summary>
        /// 課金処理中の課金情報
        /// </summary>
        private iPurchaseItem _purchaseItem;

        /// <summary>
        /// 購入終了時のコールバック
        /// </summary>
        private Action<iPurchaseItem> _onPurchase;

        /// <summary>
        /// 消費型の購入時、処理者側が正常終了時のコールバック
        /// </summary>
        private Action<iPurchaseItem> _onConsume;
        /// <summary>
        /// 課金処理中のコンシュームリクエストがあるか
        /// </summary>
        private bool _requestConsume = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoguePurchase()
        {
        }

        /// <summary>
        /// リソース破棄
        /// </summary>
        public void Dispose()
        {
            // _purchase only exists after Initialize, hence the null check.
            if ( _purchase != null )
            {
                _purchase.Dispose();
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Initialize has to run before every other member except Dispose, since they all use
            // _purchase without a null check; the two methods passed here are how the backend
            // reports a finished purchase or consume.
            _purchase = new rPSMPurchase( OnPurchased, OnConsumed );
            _purSeq = PurchaseSeq.Init;
            IsError = false;
            _isRequest = false;
        }

        /// <summary>
        /// 課金商品を一通り取得するリクエストを投げる
        /// </summary>
        /// <returns>リクエスト成功ならtrue</returns>
        public bool GetAllItemInfo()
        {
            // Restarts the setup from Init; since _getLabel is null, the Init step passes null to
            // OnGetProductInfo. The work itself happens in later Update calls.
            _purSeq = PurchaseSeq.Init;
            _isRequest = true;
            _getLabel = null;
            return true;
        }

        /// <summary>
        /// 非消費型商品を全て取得する
        /// </summary>
        /// <returns>リクエスト失敗ならfalse</returns>
        public bool GetNonConsumableItemInfo()
        {
            return true;
        }

        /// <summary>
        /// リトライ系処理のためのリセットインターフェイス
        /// </summary>
        public void Reset()
        {
            // Clears the backend error first so the next Update does not set IsError again at
            // once, then rolls the sequence back (an interrupted setup goes back to Init) and
            // drops the pending request, so setup only moves on after another GetAllItemInfo.
            _purchase.InitError();
            ReturnSequence();
            IsError = false;
            _isRequest = false;
        }

        /// <summary>
        /// アイテムリストを取得
        /// </summary>
        /// <returns>課金アイテム群</returns>
        public List<iPurchaseItem> GetItemList()
        {
            // Two passes over the same indexes put every consumable product before every
            // non-consumable one, each group in backend order, and leave out products Create
            // cannot map. Example: backend order A (non-consumable), B, C (consumable) gives B, C,
            // A.
            int max = _purchase.GetProductNum();
            List<iPurchaseItem> list = new List<iPurchaseItem>();
            for ( int i = 0; i < max; i++ )
            {
                riInAppPurchaseProduct product = _purchase.GetProduct( i );
                if ( product.IsConsumable )
                {
                    iPurchaseItem item = PurchaseItemCreater.Create( product );
                    if( item != null )
                    {
                        list.Add( item );
                    }
                }
            }
            for ( int i = 0; i < max; i++ )
            {
                riInAppPurchaseProduct product = _purchase.GetProduct( i );
                if( !product.IsConsumable )
                {
                    iPurchaseItem item = PurchaseItemCreater.Create( product );
                    if( item != null )
                    {
                        list.Add( item );
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// ストレージ購入情報を取得
        /// </summary>
        /// <returns>ストレージ課金アイテム群</returns>
        public List<StoragePurchaseInfo> GetStorageInfo()
        {
            int max = _purchase.GetProductNum();
            List<StoragePurchaseInfo> list = new List<StoragePurchaseInfo>();
            for ( int i = 0; i < max; i++ )
            {
                // Keeps only items that Create returned as StoragePurchaseInfo; all other products
                // are dropped.
                iPurchaseItem item = PurchaseItemCreater.Create( _purchase.GetProduct( i ) );
                if ( item != null && item is StoragePurchaseInfo )
                {
                    list.Add( item as StoragePurchaseInfo );
                }
            }
            return list;
        }

        /// <summary>
        /// 課金処理を開始する
        /// </summary>
        /// <param name="item">内部で検索に利用している項目のラベルだけ参照します。</param>
        /// <param name="onPurchase">課金終了後のコールバック</param>
        /// <returns>課金開始に成功したか</returns>
        public bool Purchase(iPurchaseItem item, Action<iPurchaseItem> onPurchase)
        {
            // Only item.Label is used, matched against the backend products to find the index to
            // buy. With no product of that label it returns false and nothing changes.
            int max = _purchase.GetProductNum();
            for ( int i = 0; i < max; i++ )
            {
                if ( _purchase.GetProduct( i ).Label == item.Label )
                {
                    // Play halts Update's setup and ticket steps; ReturnSequence, called from
                    // OnConsumed or Reset, brings the state back to Idol.
                    _purchase.Purchase( i );
                    _purSeq = PurchaseSeq.Play;

                    // Kept so the purchase callback gets this same item, and so Update can start a
                    // consume for it when the product is consumable.
                    _purchaseItem = item;
                    _onPurchase = onPurchase;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 消費課金処理を開始する
        /// </summary>
        /// <param name="item">内部で検索に利用している項目のラベルだけ参照します。</param>
        /// <param name="onConsume">コンシューム終了後のコールバック</param>
        /// <returns>コンシューム開始に成功したか</returns>
        public bool Consume( iPurchaseItem item, Action<iPurchaseItem> onConsume )
        {
            int max = _purchase.GetProductNum();
            for( int i = 0; i < max; i++ )
            {
                if( _purchase.GetProduct( i ).Label == item.Label )
                {
                    // Same label lookup as Purchase, but only the consume callback is stored;
                    // _purchaseItem keeps its value.
                    _purchase.Consume( i );
                    _purSeq = PurchaseSeq.Play;

                    _onConsume = onConsume;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 毎フレームの処理
        /// </summary>
        /// <returns>処理に成功したらtrue</returns>
        /// <param name="delta">更新情報</param>
        public bool Update(float delta)
        {
            // エラー解除はこっちのフラグを落とすだけ
            if ( !IsError )
            {
                // Any nonzero backend error sets IsError and returns false without the
                // _purchase.Update call below for this frame; later frames take the else branch
                // until Reset clears IsError.
                if ( _purchase.GetErrorID() != 0 )
                {
                    IsError = true;
                    return false;
                }

                switch( _purSeq )
                {
                case PurchaseSeq.Init:
                    // Each setup step needs a pending request and an idle backend dialog, so
                    // product info, ticket info and StartDialog are issued on separate frames in
                    // this fixed order.
                    if( _isRequest && !_purchase.CheckBusyDialog() )
                    {
                        // Cleared after use, so a later setup passes null again unless a label
                        // list is set anew.
                        _purchase.OnGetProductInfo( _getLabel );
                        _getLabel = null;
                        _purSeq = PurchaseSeq.Init2;
                    }
                    break;
                case PurchaseSeq.Init2:
                    if( _isRequest && !_purchase.CheckBusyDialog() )
                    {
                        _purchase.OnGetTicketInfo();
                        _purSeq = PurchaseSeq.Init3;
                    }
                    break;
                case PurchaseSeq.Init3:
                    if( _isRequest && !_purchase.CheckBusyDialog() )
                    {
                        _purchase.StartDialog();
                        _purSeq = PurchaseSeq.CheckNotConsumeTicket;
                        // The request ends here, so IsBusy turns false before the ticket check,
                        // which runs without _isRequest.
                        _isRequest = false;
                    }
                    break;
                case PurchaseSeq.CheckNotConsumeTicket:
                    if( !_purchase.CheckBusyDialog() )
                    {
                        // 未消費のチケットがあった場合解除する
                        int max = _purchase.GetProductNum();
                        bool isConsume = false;
                        for( int i = 0; i < max; i++ )
                        {
                            riInAppPurchaseProduct iap = _purchase.GetProduct( i );
                            // Only the first product with a positive ConsumableTicketCount is
                            // handled per pass, since both branches break. If Consume starts, the
                            // state stays here and later frames with an idle dialog scan again;
                            // once Consume fails or no ticket is left, the state moves to Idol.
                            if ( 0 < iap.ConsumableTicketCount )
                            {
                                if( !_purchase.Consume( i ) )
                                {
                                    break;
                                }
                                else
                                {
                                    isConsume = true;
                                }
                                break;
                            }
                        }
                        if ( !isConsume )
                        {
                            _purSeq = PurchaseSeq.Idol;
                        }
                    }
                    break;
                case PurchaseSeq.Play:
                    // 消費型ならば直接ここで消費処理にもっていく
                    if( _requestConsume )
                    {
                        // The consume gets _onPurchase as its callback, so for a consumable
                        // product the caller hears about the purchase from OnConsumed, after the
                        // game data has been changed and saved.
                        Consume( _purchaseItem, _onPurchase );
                        _requestConsume = false;
                    }
                    break;
                }
            }
            else
            {
                // While an error is set, any pending request is dropped, but _purchase.Update
                // below still runs each frame.
                _isRequest = false;
            }

            // 課金処理のコールバック
            _purchase.Update();
            return true;
        }

        /// <summary>
        /// 課金完了後に呼ばれるコールバック
        /// 今回のシステムでは消費型にすると以下の不具合が発生する
        /// ・ゲーム外部での購入が呼ばれない
        /// ・再起動時に購入商品が復元できない
        /// なので、商品は非消費型にしてこっちで自作消費にする
        /// </summary>
        /// <param name="product">課金アイテム情報</param>
        private void OnPurchased( riInAppPurchaseProduct product )
        {
            // Nothing is granted here for consumable products: the flag makes the next Update in
            // Play start the consume, and OnConsumed does the grant.
            if( product.IsConsumable )
            {
                // PSMの課金終了リクエストを待って、コールバック内で消費リクエストを送る
                _requestConsume = true;
            }
            else
            {
                // 非消費型の場合消費処理を走らせない
                OnConsumed( product, 1 );
                // A non-consumable product is granted at once through OnConsumed with a count of
                // 1, which also saves, runs any pending consume callback and calls ReturnSequence;
                // the purchase callback then runs once and is cleared.
                if ( _onPurchase != null )
                {
                    _onPurchase( _purchaseItem );
                    _onPurchase = null;
                }
            }
        }

        /// <summary>
        /// 課金商品を消費するときのコールバック
        /// </summary>
        /// <param name="product">消費する課金商品</param>
        /// <param name="count">消費する課金商品数</param>
        private void OnConsumed( riInAppPurchaseProduct product, int count )
        {
            // アイテム情報クリエータから各課金商品の詳細情報を取得
            iPurchaseItem purchase = PurchaseItemCreater.Create( product );
            // Create is called again on the product, so the grant comes from the jewel table entry
            // with the same label; for example an entry with Jewel 50 adds 50 to User.Jewel. A
            // product Create cannot map grants nothing, but the save still runs and the callback
            // gets null.
            if ( purchase is StoragePurchaseInfo )
            {
                // ストレージの購入だったら、状態フラグとゲームデータの校正を行う
                StoragePurchaseInfo pur = ( purchase as StoragePurchaseInfo );
                // No is used as the index into Town.PurchaseStorages, and that slot is set to
                // true.
                GameMain.I.GameData.Town.PurchaseStorages[ pur.No ] = true;
            }
            else if( purchase is JewelPurchaseInfo )
            {
                // ジュエルの購入ならば、ゲームデータの校正を行う
                JewelPurchaseInfo pur = ( purchase as JewelPurchaseInfo );
                GameMain.I.GameData.User.Jewel += pur.Number;
            }
            // 消費に成功したらセーブファイルにセーブを行う
            GameMain.I.SaveGameSaveData( 0 );

            // The consume callback runs at most once per request; it gets the item built by Create
            // here, not the object that was passed to Consume.
            if ( _onConsume != null )
            {
                _onConsume( purchase );
                _onConsume = null;
            }
            // This is what ends Play and goes back to Idol after a grant; during the ticket check
            // it leaves the state alone so the scan can go on.
            ReturnSequence();
        }

        /// <summary>
        /// シーケンス処理を元に戻す。
        /// </summary>
        private void ReturnSequence()
        {
            // Before the ticket check, the setup restarts from Init. The ticket check stays for its
            // next pass. From Idol or later, it returns to Idol.
            if ( (int)_purSeq < (int)PurchaseSeq.CheckNotConsumeTicket )
            {
                _purSeq = PurchaseSeq.Init;
            }
            else if ( _purSeq != PurchaseSeq.CheckNotConsumeTicket )
            {
                _purSeq = PurchaseSeq.Idol;
            }
        }
    }
}
