// Stand-in for FairyGUI's page-turn sample components FairyBook and BookPage: pages turn over EffectDuration
// seconds, each turn renders the shown pages and fires onTurnComplete; nothing is drawn.

namespace FairyGUI
{
    public delegate void PageRenderer(int index, GComponent page);

    public class FairyBook : GComponent
    {
        public enum CoverType { Front }

        public static float EffectDuration = 0.5f;
        public PageRenderer pageRenderer;
        public int pageCount;
        public int currentPage;
        public CoverType? coverShown;
        public bool isTurning { get; private set; }
        EventListener _onTurnComplete;
        GComponent left, right;

        public EventListener onTurnComplete { get { return _onTurnComplete ?? (_onTurnComplete = new EventListener(this, "onTurnComplete")); } }

        public void SetSoftShadowResource(string url) { }

        public void ShowCover(CoverType cover, bool ani)
        {
            coverShown = cover;
            currentPage = 0;
        }

        /// <summary>Opens the front cover or turns to the next pair of pages.</summary>
        public void TurnNext()
        {
            if (isTurning) return;
            if (coverShown == null && currentPage + 2 >= pageCount) return;
            isTurning = true;
            GTween.To(0, 1, EffectDuration).SetEase(EaseType.Linear).SetTarget(this).OnComplete(() =>
            {
                isTurning = false;
                if (isDisposed) return;
                if (coverShown == CoverType.Front) coverShown = null;
                else currentPage += 2;
                RenderPages();
                onTurnComplete.Call();
            });
        }

        void RenderPages()
        {
            if (pageRenderer == null) return;
            if (left == null) { left = NewPage("left"); right = NewPage("right"); }
            pageRenderer(currentPage, left);
            if (currentPage + 1 < pageCount) pageRenderer(currentPage + 1, right);
        }

        GComponent NewPage(string pageName)
        {
            var url = packageItem == null ? null : "ui://" + packageItem.owner.name + "/Page";
            var page = (url == null ? null : UIPackage.CreateObjectFromURL(url) as GComponent) ?? new BookPage();
            page.name = pageName;
            AddChild(page);
            return page;
        }
    }

    public class BookPage : GComponent
    {
        /// <summary>Shows page pageIndex: its number goes to a "pn" child when the page has one.</summary>
        public void render(int pageIndex)
        {
            var pn = GetChild("pn");
            if (pn != null) pn.text = (pageIndex + 1).ToString();
        }
    }
}
