// ASP.NET DHTML Menu client script, written once a page before any menu. Each menu writes
// its settings as window[ID + "L"], whose members are named ID + o, ed, a, ao, tr and csp.
var dmMenus = {};

// The state of one menu: the parent ids of its open levels, the main one ("0") first.
function dmMenu(id)
{
	if (!dmMenus[id]) {dmMenus[id] = {open: ['0'], timer: null};}
	return dmMenus[id];
}

function dmSetting(id, name)
{
	var L = window[id + 'L'];
	return L ? L[id + name] : null;
}

function dmOver(el, id, parent, item)
{
	// The iframes are shared: the submenus of other menus close at once.
	for (var o in dmMenus) {if (o != id) {clearTimeout(dmMenus[o].timer); dmClose(dmMenus[o], o, 1);}}
	var m = dmMenu(id);
	clearTimeout(m.timer);
	el.className = id + 'ItemOver';
	dmArrow(id, item, 'ao');
	var k = 0;
	for (var i = 0; i < m.open.length; i++) {if (m.open[i] == parent) {k = i;}}
	if (m.open[k + 1] == item) {dmClose(m, id, k + 2); return;}
	dmClose(m, id, k + 1);
	var s = document.getElementById(id + '_' + item);
	if (!s) {return;}
	if (s.parentNode != document.body) {document.body.appendChild(s);}
	var p = dmPlace(el);
	var x = p.right, y = p.top;
	if (parent == '0' && dmSetting(id, 'o') == 1) {x = p.left; y = p.bottom;}
	else if (dmSetting(id, 'ed') == 2) {x = p.left - s.offsetWidth;}
	s.style.left = x + 'px';
	s.style.top = y + 'px';
	// The IE filter; other browsers have no filters and skip it.
	var tr = dmSetting(id, 'tr');
	if (tr && s.filters) {try {s.style.filter = tr; s.filters[0].apply();} catch (e) {}}
	s.style.visibility = 'visible';
	if (tr && s.filters) {try {s.filters[0].play();} catch (e) {}}
	m.open[k + 1] = item;
	// The iframe under the submenu keeps windowed controls such as a select from showing through.
	var f = document.getElementById('dm_' + (k + 2) + 'f');
	if (f) {
		f.style.left = x + 'px';
		f.style.top = y + 'px';
		f.style.width = s.offsetWidth + 'px';
		f.style.height = s.offsetHeight + 'px';
		f.style.visibility = 'visible';
	}
}

function dmOut(el, id, item)
{
	var m = dmMenu(id);
	el.className = id + 'Item';
	dmArrow(id, item, 'a');
	clearTimeout(m.timer);
	m.timer = setTimeout(function () {dmClose(m, id, 1);}, 500);
}

// Closes the open levels from index "from" on.
function dmClose(m, id, from)
{
	for (var i = m.open.length - 1; i >= from; i--) {
		var s = document.getElementById(id + '_' + m.open[i]);
		if (s) {s.style.visibility = 'hidden';}
		var f = document.getElementById('dm_' + (i + 1) + 'f');
		if (f) {f.style.visibility = 'hidden';}
	}
	m.open.length = Math.min(m.open.length, from);
}

// Sets the arrow of an item to the setting "a" or "ao": HTML, or the URL of an image.
function dmArrow(id, item, name)
{
	var el = document.getElementById(id + 'a' + item);
	var v = dmSetting(id, name);
	if (!el || !v) {return;}
	var img = el.getElementsByTagName('img')[0];
	if (v.charAt(0) == '<') {el.innerHTML = v;}
	else if (img) {img.src = v;}
}

function dmPlace(el)
{
	var r = el.getBoundingClientRect();
	var sx = window.pageXOffset || document.documentElement.scrollLeft;
	var sy = window.pageYOffset || document.documentElement.scrollTop;
	return {left: r.left + sx, top: r.top + sy, right: r.right + sx, bottom: r.bottom + sy};
}

function dmClick(id, url, target)
{
	var csp = dmSetting(id, 'csp');
	if (csp) {window[csp](url); return;}
	if (url == '') {return;}
	if (target) {window.open(url, target);}
	else {window.location.href = url;}
}
