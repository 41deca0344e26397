// Client side of PopCalendar: a month calendar shown by the icon; the day picked is written into the
// text box and the hidden field in the control's format (yyyy year, mm month, dd day).
function popUpCalendar(ctl, textBox, hiddenField, format) {
    var box = popUpCalendar.box;
    if (!box) {
        box = popUpCalendar.box = document.createElement('div');
        box.style.cssText = 'position:absolute;z-index:1000;background:#fff;border:1px solid #888;padding:2px;font:12px Arial';
        document.body.appendChild(box);
    }
    if (box.style.display == 'block' && box.owner == textBox) {
        box.style.display = 'none';
        return;
    }
    box.owner = textBox;

    var pad = function (n) { return (n < 10 ? '0' : '') + n; };
    var order = [], parts = {};
    var pattern = format.replace(/[.*+?^${}()|[\]\\\/]/g, '\\$&').replace(/yyyy|mm|dd/g, function (t) {
        order.push(t);
        return t == 'yyyy' ? '(\\d{4})' : '(\\d{1,2})';
    });
    var m = new RegExp('^' + pattern + '$').exec(textBox.value);
    for (var i = 0; m && i < order.length; i++) parts[order[i]] = +m[i + 1];
    var start = m ? new Date(parts.yyyy || new Date().getFullYear(), (parts.mm || 1) - 1, parts.dd || 1) : new Date();

    function show(year, month) {
        var at = new Date(year, month, 1);
        year = at.getFullYear();
        month = at.getMonth();
        var first = at.getDay(), days = new Date(year, month + 1, 0).getDate();
        var html = '<table cellspacing="0" cellpadding="2"><tr><td><a href="#" data-m="-1">&lt;</a></td>'
            + '<td colspan="5" align="center">' + year + '\u5e74' + (month + 1) + '\u6708</td>'
            + '<td align="right"><a href="#" data-m="1">&gt;</a></td></tr><tr>';
        for (var i = 0; i < 7; i++) html += '<th>' + '\u65e5\u4e00\u4e8c\u4e09\u56db\u4e94\u516d'.charAt(i) + '</th>';
        html += '</tr><tr>';
        for (i = 0; i < first; i++) html += '<td></td>';
        for (var d = 1; d <= days; d++) {
            if (d > 1 && (first + d - 1) % 7 == 0) html += '</tr><tr>';
            html += '<td align="center"><a href="#" data-d="' + d + '">' + d + '</a></td>';
        }
        box.innerHTML = html + '</tr></table>';
        box.onclick = function (e) {
            var a = e.target;
            if (a.getAttribute('data-m')) {
                show(year, month + (+a.getAttribute('data-m')));
            } else if (a.getAttribute('data-d')) {
                var day = +a.getAttribute('data-d');
                textBox.value = hiddenField.value = format.replace(/yyyy|mm|dd/g, function (t) {
                    return t == 'yyyy' ? year : pad(t == 'mm' ? month + 1 : day);
                });
                box.style.display = 'none';
            }
            return false;
        };
    }

    show(start.getFullYear(), start.getMonth());
    var r = ctl.getBoundingClientRect();
    box.style.left = (r.left + window.pageXOffset) + 'px';
    box.style.top = (r.bottom + window.pageYOffset) + 'px';
    box.style.display = 'block';
}
