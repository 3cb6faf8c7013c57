/*
 * List button for one help article. It shows the article title and, when clicked, passes itself
 * and the article to the parent help window; the highlight is set through ToggleSelected.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_ZendeskArticle : ManagedBehaviour
{
  public UILabel labelArticleTitle;

  public UISprite spriteFG;

  private ZendeskArticle _article;

  private UI_Window_ZendeskHelp _parent;

  public void Setup(ZendeskArticle article, UI_Window_ZendeskHelp parent)
  {
    this._article = article;
    this._parent = parent;
    this.labelArticleTitle.text = article.title;
  }

  public void ShowArticle()
  {
    this._parent.SetFocusedArticle(this, this._article);
  }

  public void ToggleSelected(bool inValue)
  {
    if (inValue)
    {
      // When selected, the foreground is tinted with components 255, 247 and 180; otherwise it is
      // reset to white.
      this.spriteFG.color = SharedUtils.SetColor(255f, 247f, 180f);
      return;
    }
    this.spriteFG.color = Color.white;
  }
}
