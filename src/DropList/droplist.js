// Client side of DropList: cascading selects filled from the rows the control adds.
// The page loads this file with charset="gb2312": keep it ASCII.
function dropList(name, id, selects, topParentValue, useCookie) {
    this.id = id;
    this.selects = selects.split(',');
    this.top = topParentValue;
    this.useCookie = useCookie;
    this.rows = [];
}

// one row of the data; selected is 'true' for a row whose value was posted back
dropList.prototype.add = function (text, parentValue, value, selected) {
    this.rows.push({ text: text, parent: parentValue, value: value, selected: selected == 'true' });
};

// fills the select with one blank option and the rows under parent (none when parent is null),
// choosing those whose value is in chosen; returns the chosen value, or null when it is blank
dropList.prototype.fill = function (selectId, parent, chosen) {
    var s = document.getElementById(selectId);
    s.options.length = 0;
    s.options.add(new Option('', ''));
    for (var i = 0; i < this.rows.length; i++) {
        var r = this.rows[i];
        if (parent !== null && r.parent == parent) {
            var sel = chosen[r.value] === true;
            s.options.add(new Option(r.text, r.value, sel, sel));
        }
    }
    return s.value || null;
};

dropList.prototype.initcontrol = function () {
    var chosen = {}, any = false, i;
    for (i = 0; i < this.rows.length; i++) {
        if (this.rows[i].selected) {
            chosen[this.rows[i].value] = any = true;
        }
    }
    var cookie = document.cookie.match(new RegExp('(?:^|; )' + this.id + '=([^;]*)'));
    if (!any && this.useCookie && cookie) {
        var values = decodeURIComponent(cookie[1]).split(',');
        for (i = 0; i < values.length; i++) chosen[values[i]] = true;
    }
    var parent = this.top;
    for (i = 0; i < this.selects.length; i++) parent = this.fill(this.selects[i], parent, chosen);
};

// refills every select below selectId from the value chosen in it
dropList.prototype.changelocation = function (selectId, childSelectId) {
    var i = this.selects.indexOf(selectId);
    var parent = document.getElementById(selectId).value || null;
    for (i++; i < this.selects.length; i++) parent = this.fill(this.selects[i], parent, {});
    if (this.useCookie) {
        var values = [];
        for (i = 0; i < this.selects.length; i++) values.push(document.getElementById(this.selects[i]).value);
        document.cookie = this.id + '=' + encodeURIComponent(values.join(','));
    }
};
