// Client side of ControlTips: shows the tip just below the bound control while it has focus.
function tipscontrolonfocus(controlId, tipsId) {
    var control = document.getElementById(controlId), tips = document.getElementById(tipsId);
    tips.style.display = 'block';
    var r = control.getBoundingClientRect(), parent = tips.offsetParent;
    var at = parent && parent != document.body ? parent.getBoundingClientRect() : { left: -window.pageXOffset, top: -window.pageYOffset };
    tips.style.left = (r.left - at.left) + 'px';
    tips.style.top = (r.bottom - at.top) + 'px';
}
