/*
 * A paged level-select menu. One LevelButton is cloned per entry in Game.LevelSettings into a
 * fixed-column grid, and only the buttons on the current page are active. Cell size is computed so
 * the columns and rows fill the grid's rect. The first page shown is the one holding the player's
 * top unlocked level. The previous and next buttons move one page at a time and are enabled only
 * when that neighbouring page exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class MapScreen : MenuView
{
    [Header("GridSettings")]
    [SerializeField] private int m_ColumnsCount = 5;
    [SerializeField] private int m_RowsCount = 4;
    [SerializeField] private GridLayoutGroup m_ButtonGrid;
    [SerializeField] private LevelButton m_LevelButton;
    [SerializeField] private Button m_PreviousPageButton;
    [SerializeField] private Button m_NextPageButton;
    private List<LevelButton> m_LevelButtons;
    private int m_ActualPage;
    private int m_PageCount;
    private int m_CellPerPage;
    private RectTransform m_GridRectTransform;

    protected override void OnInitialze()
    {
        int levelsCount = Game.LevelSettings.Count;
        // InitButtons destroys the template button after cloning it, so it can only run once per
        // screen.
        InitButtons(levelsCount);
        m_CellPerPage = m_ColumnsCount * m_RowsCount;
        // Ceiling division: with the default 5x4 grid (20 cells), 41 levels give two full pages
        // plus a remainder, so 3 pages.
        m_PageCount = levelsCount / m_CellPerPage;
        if(levelsCount % m_CellPerPage > 0)
        {
            m_PageCount++;
        }
        m_ButtonGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        m_ButtonGrid.constraintCount = m_ColumnsCount;
        
        m_GridRectTransform = m_ButtonGrid.GetComponent<RectTransform>();
        var rect = RectTransformUtility.PixelAdjustRect(m_GridRectTransform, Frontend.Canvas);
        var width = rect.width;
        var height = rect.height;
        var cellSize = new Vector2();
        // The space left after the gaps between columns is shared equally. For example, width
        // 1000, spacing 20 and 5 columns give (1000 - 80) / 5 = 184.
        cellSize.x = (width - m_ButtonGrid.spacing.x * (m_ColumnsCount - 1))/ m_ColumnsCount;
        cellSize.y = (height - m_ButtonGrid.spacing.y * (m_RowsCount - 1)) / m_RowsCount;
        m_ButtonGrid.cellSize = cellSize;

        // Integer division picks the page that holds that index. Index 23 with 20 cells per page
        // opens page 1.
        m_ActualPage = Player.TopLevelUnlockedIndex / m_CellPerPage;
        ShowPage(m_ActualPage);
        m_PreviousPageButton.onClick.AddListener(OnPreviousPageClicked);
        m_NextPageButton.onClick.AddListener(OnNextPageClicked);
        base.OnInitialze();
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();
        ShowPage(m_ActualPage);
    }

    protected override void OnDisabled()
    {
        base.OnDisabled();
    }

    protected override void OnDeinitialze()
    {
        base.OnDeinitialze();
        m_PreviousPageButton.onClick.RemoveAllListeners();
        m_NextPageButton.onClick.RemoveAllListeners();
    }

    private void ShowPage(int pageIndex)
    {
        // Inclusive index range for the page. Page 1 with 20 cells covers buttons 20 to 39; on the
        // last page the range can run past the button count.
        var from = pageIndex * m_CellPerPage;
        var to = (pageIndex + 1) * m_CellPerPage - 1;
        for (int i = 0; i < m_LevelButtons.Count; i++)
        {
            bool state = from <= i && i <= to;
            var levelBtn = m_LevelButtons[i];
            levelBtn.gameObject.SetActive(state);
            if (state)
            {
                levelBtn.Refresh();
            }
        }

        SolveButtons(pageIndex);
    }

    private void SolveButtons(int pageIndex)
    {
        m_PreviousPageButton.interactable = pageIndex > 0;
        // With 3 pages, the next button is enabled only on pages 0 and 1.
        m_NextPageButton.interactable = pageIndex < m_PageCount - 1;
    }

    private void OnNextPageClicked()
    {
        m_ActualPage++;
        ShowPage(m_ActualPage);
    }

    private void OnPreviousPageClicked()
    {
        m_ActualPage--;
        ShowPage(m_ActualPage);
    }

    private void InitButtons(int levelsCount)
    {
        m_LevelButtons = new List<LevelButton>(levelsCount);

        for (int i = 0, length = levelsCount; i < length; i ++)
        {
            var levelSettings = Game.LevelSettings[i];
            var levelButton = Instantiate(m_LevelButton);
            levelButton.SetData(this, levelSettings, i);
            levelButton.transform.SetParent(m_ButtonGrid.transform,false);
            m_LevelButtons.Add(levelButton);
        }

        // The template is removed once all clones exist, so m_LevelButton no longer refers to a
        // live object afterwards.
        DestroyImmediate(m_LevelButton.gameObject);
        
    }
}
