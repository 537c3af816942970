// Stand-in for ScrollSnapRect, the help screen's page-snapping scroll view, which is outside code:
// only the page that HelpController reads. Nothing scrolls here.
using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
    public int _currentPage;
}
