// Client side of CalendarIcon: a month calendar in div#idCalendarBox, over iframe#idCover, placed by
// the icon; the day picked is written as yyyy-mm-dd into the bound element.
// The page loads this file with charset="gb2312": keep it ASCII.
function funShowCalendar(date, targetId, iconId, left, top) {
    var box = document.getElementById('idCalendarBox'), cover = document.getElementById('idCover');
    var target = document.getElementById(targetId);
    if (box.style.display == 'block' && box.target == target) {
        box.style.display = cover.style.display = 'none';
        return;
    }
    box.target = target;

    var pad = function (n) { return (n < 10 ? '0' : '') + n; };
    var parse = function (s) {
        var m = /^(\d{4})[-\/](\d{1,2})[-\/](\d{1,2})$/.exec(s || '');
        return m ? new Date(+m[1], m[2] - 1, +m[3]) : null;
    };
    var chosen = parse(date) || parse(target.value);
    var start = chosen || new Date();

    function show(year, month) {
        var at = new Date(year, month, 1);
        year = at.getFullYear();
        month = at.getMonth();
        var first = at.getDay(), days = new Date(year, month + 1, 0).getDate();
        var html = '<table><tr><td><a href="#" data-m="-1">&lt;</a></td>'
            + '<td colspan="5">' + year + '\u5e74' + (month + 1) + '\u6708</td>'
            + '<td><a href="#" data-m="1">&gt;</a></td></tr><tr>';
        for (var i = 0; i < 7; i++) html += '<th>' + '\u65e5\u4e00\u4e8c\u4e09\u56db\u4e94\u516d'.charAt(i) + '</th>';
        html += '</tr><tr>';
        for (i = 0; i < first; i++) html += '<td></td>';
        for (var d = 1; d <= days; d++) {
            if (d > 1 && (first + d - 1) % 7 == 0) html += '</tr><tr>';
            var isChosen = chosen && chosen.getTime() == new Date(year, month, d).getTime();
            html += '<td class="' + (isChosen ? 'chosen' : 'day') + '"><a href="#" data-d="' + d + '">' + d + '</a></td>';
        }
        box.innerHTML = html + '</tr></table>';
        cover.style.width = box.offsetWidth + 'px';
        cover.style.height = box.offsetHeight + 'px';
        box.onclick = function (e) {
            var a = e.target;
            if (a.getAttribute('data-m')) {
                show(year, month + (+a.getAttribute('data-m')));
            } else if (a.getAttribute('data-d')) {
                target.value = year + '-' + pad(month + 1) + '-' + pad(+a.getAttribute('data-d'));
                box.style.display = cover.style.display = 'none';
            }
            return false;
        };
    }

    var r = document.getElementById(iconId).getBoundingClientRect();
    box.style.left = cover.style.left = (r.left + window.pageXOffset + left) + 'px';
    box.style.top = cover.style.top = (r.bottom + window.pageYOffset + top) + 'px';
    box.style.display = cover.style.display = 'block';
    show(start.getFullYear(), start.getMonth());
}
